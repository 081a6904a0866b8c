/*
 * Tests the plugin hand-over, in which PluginHelper saves a ProtocolData of image URLs, selected
 * index and item to a local file and the app opens it on LargeImagePage. RestoreAsync must read
 * such files back, or give null when it can't. The DataContract JSON helper must round-trip the
 * data, with null arguments giving empty or null results rather than exceptions.
 */
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using VALLEMEX.Plugin;
using Windows.Storage;
using Xunit;

namespace VALLEMEX.Tests
{
    public class PluginTests
    {
        private static ProtocolData Data()
        {
            var urls = new[] { "20261211.jpg", "20261212.jpg", "20261213.jpg" }.Select(Phone.Url);
            // Index 1 points at the second URL, 20261212.jpg.
            return new ProtocolData { ImgList = new ObservableCollection<string>(urls), Index = 1, Item = "相册" };
        }

        [Fact]
        public void HandedOverPicturesOpenOnTheLargeImagePage()
        {
            using (var phone = new Phone())
            {
                phone.AddPicture("20261211.jpg");
                var second = phone.AddPicture("20261212.jpg");
                phone.AddPicture("20261213.jpg");
                phone.Start();

                // Create is awaited synchronously through Result and must leave photo.hffp in the
                // app's local folder.
                Assert.True(PluginHelper.Create(Data()).Result);
                Assert.True(File.Exists(Path.Combine(phone.LocalFolder, "photo.hffp")));
                var screen = phone.Until("LargeImagePage");
                // The page opens on index 1 of 3, the picture chosen in Data.
                Assert.Contains(screen, l => l.Contains("FlipView fv 1/3"));
                Assert.Contains(screen, l => l.Contains("Image " + Phone.Url("20261212.jpg")));

                phone.Tap(screen, "保存");
                phone.Until("TextBlock 图片保存成功！");
                // Saving from this page writes the bytes of the second picture.
                Assert.Equal(second, File.ReadAllBytes(Directory.GetFiles(Path.Combine(phone.PicturesFolder, "VALLEMEX")).Single()));
            }
        }

        [Fact]
        public void RestoreGivesTheSavedDataBackOrNull()
        {
            using (var phone = new Phone())
            {
                var file = PluginHelper.SaveAsync(Data(), "photo.hffp").Result;
                // Restoring by file name and by the StorageFile that SaveAsync returned must give
                // the same data.
                foreach (var restored in new[] { PluginHelper.RestoreAsync("photo.hffp").Result, PluginHelper.RestoreAsync(file).Result })
                {
                    Assert.Equal(Data().ImgList, restored.ImgList);
                    Assert.Equal(1, restored.Index);
                    Assert.Equal("相册", restored.Item);
                }
                // A missing file, content that is not JSON and a null file all give null instead
                // of throwing.
                Assert.Null(PluginHelper.RestoreAsync("missing.hffp").Result);
                File.WriteAllText(Path.Combine(phone.LocalFolder, "broken.hffp"), "not a ProtocolData");
                Assert.Null(PluginHelper.RestoreAsync("broken.hffp").Result);
                Assert.Null(PluginHelper.RestoreAsync((StorageFile)null).Result);
            }
        }

        [Fact]
        public void JsonHelperRoundTripsDataContractsAndKeepsItsNullRules()
        {
            var json = DataContractJSONSerializationHelper.Serialize(Data());
            Assert.Contains("\"Index\":1", json);
            var fromString = (ProtocolData)DataContractJSONSerializationHelper.Deserialize(json, typeof(ProtocolData));
            Assert.Equal(Data().ImgList, fromString.ImgList);

            var stream = new MemoryStream();
            DataContractJSONSerializationHelper.Serialize(stream, Data());
            stream.Position = 0;
            var fromStream = (ProtocolData)DataContractJSONSerializationHelper.Deserialize(stream, typeof(ProtocolData));
            Assert.Equal(1, fromStream.Index);
            Assert.Equal("相册", fromStream.Item);

            // Serializing null gives an empty string.
            Assert.Equal("", DataContractJSONSerializationHelper.Serialize(null));
            DataContractJSONSerializationHelper.Serialize(stream, null);
            DataContractJSONSerializationHelper.Serialize(null, Data());
            // The null-argument writes must not throw, and Position still sits at the stream's
            // end.
            Assert.Equal(stream.Length, stream.Position);
            Assert.Null(DataContractJSONSerializationHelper.Deserialize((Stream)null, typeof(ProtocolData)));
            Assert.Null(DataContractJSONSerializationHelper.Deserialize(new MemoryStream(), null));
            // Malformed JSON falls outside the null rules: it throws SerializationException.
            Assert.Throws<SerializationException>(() => DataContractJSONSerializationHelper.Deserialize("{", typeof(ProtocolData)));
        }
    }
}
