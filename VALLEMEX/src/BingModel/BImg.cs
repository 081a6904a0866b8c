using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BingModel
{
    /// <summary>
    /// One day's wallpaper of Bing's archive; Url joins the archive's host with the relative url it gives.
    /// </summary>
    public class BImg : BaseObject
    {
        private bool isShow;

        [JsonProperty("url")]
        public string RelativeUrl { get; set; }

        public string Url
        {
            get { return "http://global.bing.com" + RelativeUrl; }
        }

        public List<BHotspot> Hs { get; set; }

        /// <summary>
        /// True while this wallpaper is the one shown, so that its hotspots appear.
        /// </summary>
        [JsonIgnore]
        public bool IsShow
        {
            get { return isShow; }
            set
            {
                isShow = value;
                NotifyPropertyChange("IsShow");
            }
        }
    }
}
