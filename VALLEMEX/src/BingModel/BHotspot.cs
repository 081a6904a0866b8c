namespace BingModel
{
    /// <summary>
    /// A hotspot of a wallpaper: its text and its offset from the place kept for it.
    /// </summary>
    public class BHotspot
    {
        public string Desc { get; set; }
        public string Query { get; set; }
        public int Locx { get; set; }
        public int Locy { get; set; }
    }
}
