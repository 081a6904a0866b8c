/*
 * Serializable payload saved and restored by PluginHelper: a list of image strings, an integer
 * index and one string item.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.ObjectModel;

namespace VALLEMEX.Plugin
{
    [DataContract]
    public class ProtocolData
    {
        [DataMember]
        public ObservableCollection<string>	ImgList { get; set; }

        [DataMember]
        public int Index { get; set; }

        [DataMember]
        public string Item { get; set; }

    }
}
