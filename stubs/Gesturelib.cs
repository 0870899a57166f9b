// Replacement for the Gesturelib library, which is not available; only what src/ calls.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace Gesturelib
{
    public class bwGestureSerializer
    {
        public bwGestureFile DeSerializeObject(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return (bwGestureFile)new XmlSerializer(typeof(bwGestureFile)).Deserialize(stream);
            }
        }
    }

    public class bwGestureFile
    {
        public List<bwGestureMarker> Markers = new List<bwGestureMarker>();
    }

    public class bwGestureMarker
    {
        public string Name;
        public int CropPosition;
        public bwGestureClip Clip;
    }

    public class bwGestureClip
    {
        public float StartFrame, EndFrame, Rate, MaxWeight, BlendInTime, BlendOutTime;
    }
}
