/*
 * Stores a ProtocolData in the app's local folder as DataContract XML, hands it to the app
 * registered for its file type, and reads such files back. Create calls SaveAsync and then the
 * launcher. The RestoreAsync overloads read with the same serializer type, so saved files
 * round-trip only while ProtocolData's data members stay compatible.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Storage;
using System.Runtime.Serialization.Json;
using Windows.Storage.Streams;
using Windows.Foundation.Collections;
using Windows.System;

namespace VALLEMEX.Plugin
{
    public class PluginHelper
    {
        public async static Task<Boolean> Create(ProtocolData data)
        {
            try
            {
                StorageFile file = null;

                try
                {
                   // The first attempt overwrites any earlier photo.hffp; its exceptions are
                   // swallowed so the fallback below can run.
                   file = await PluginHelper.SaveAsync(data, "photo.hffp", CreationCollisionOption.ReplaceExisting);
                }
                catch{}

                // A null file means the overwrite attempt failed, so a uniquely suffixed name is
                // tried instead.
                if (file == null)
                {
                    try
                    {
                        file = await PluginHelper.SaveAsync(data, "photo.hffp", CreationCollisionOption.GenerateUniqueName);
                    }
                    catch{}
                }

                // Launch the file without showing the picker
                var options = new Windows.System.LauncherOptions();
                // The file opens in the default handler for its extension, without asking the user
                // to choose.
                options.DisplayApplicationPicker = false;

                // Any exception thrown while launching falls to the outer catch, which reports
                // false.
                return await Windows.System.Launcher.LaunchFileAsync(file, options);

            }
            catch(Exception)
            {
                return false;
            }
        }

        public async static Task<StorageFile> SaveAsync(ProtocolData data, string fileName, CreationCollisionOption creationCollisionOption = CreationCollisionOption.ReplaceExisting)
        {
           // The collision option decides between replacing a same-named file and generating a new
           // name; the returned file carries the name actually used.
           var file = await ApplicationData.Current.LocalFolder.CreateFileAsync(fileName, creationCollisionOption);

            using (IRandomAccessStream accessStream = await file.OpenAsync(FileAccessMode.ReadWrite))
            {
                using (IOutputStream outputStream = accessStream.GetOutputStreamAt(0))
                {
                    // This is the XML DataContractSerializer rather than the JSON helper, so
                    // readers must use DataContractSerializer as well.
                    DataContractSerializer serializer = new DataContractSerializer(typeof(ProtocolData));
                    serializer.WriteObject(outputStream.AsStreamForWrite(), data);
                    // Flushing before the streams are disposed makes sure the serialized bytes
                    // reach the file.
                    await outputStream.FlushAsync();
                }
            }


            return file;
        }

        public async static Task<ProtocolData> RestoreAsync(Windows.Storage.StorageFile file)
        {
            // The result stays null when the file is null, unreadable or not a valid ProtocolData
            // document, because every exception is swallowed.
            ProtocolData result = null;

            try
            {
                if (file != null)
                {

                    using (IInputStream inputStream = await file.OpenSequentialReadAsync())
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(ProtocolData));
                        result = (ProtocolData)serializer.ReadObject(inputStream.AsStreamForRead());
                    }
                }
            }
            catch
            { 
            }


            return result;
        }

        public async static Task<ProtocolData> RestoreAsync(string filename)
        {
            ProtocolData result = null;

            try
            {
                // Only the local folder is searched, so a missing file throws and yields null.
                var file = await ApplicationData.Current.LocalFolder.GetFileAsync(filename);

                if (file != null)
                {

                    using (IInputStream inputStream = await file.OpenSequentialReadAsync())
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(ProtocolData));
                        result = (ProtocolData)serializer.ReadObject(inputStream.AsStreamForRead());
                    }
                }
            }
            catch
            {
            }

            return result;

        }
    }
}
