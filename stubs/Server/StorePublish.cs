// Part of the stand-in for the app's web API: what a published work keeps besides what the lists show.
using System.Collections.Generic;

namespace Server
{
    public sealed partial class Work
    {
        // The photos (object storage keys; the first is the Thumb), the voice note's URL, the music and page template.
        public List<string> ImgURL { get; set; } = new List<string>();
        public string AudioURL { get; set; } = "";
        public int MusicId { get; set; }
        public int TemplateId { get; set; }
    }
}
