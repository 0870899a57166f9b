// Replacement for the audAssetBuilderCommon library, which is not available; only what src/ calls.
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace audAssetBuilderCommon
{
    public abstract class WaveBuildBase
    {
        private readonly Dictionary<string, string> m_options = new Dictionary<string, string>();

        protected WaveBuildBase(string[] args)
        {
            for (var i = 0; i + 1 < args.Length; i += 2)
            {
                m_options[args[i]] = args[i + 1];
            }
        }

        public string InputFile => Option("-input");

        public string OutputDirectory => Option("-output");

        public string Platform => Option("-platform");

        public WaveProperties WaveProperties { get; private set; }

        public void Execute()
        {
            var wavePropertiesFile = Option("-waveProperties");
            if (wavePropertiesFile != null)
            {
                using (var stream = File.OpenRead(wavePropertiesFile))
                {
                    WaveProperties = (WaveProperties)new XmlSerializer(typeof(WaveProperties)).Deserialize(stream);
                }
            }
            Run();
        }

        public abstract void Run();

        private string Option(string name) => m_options.TryGetValue(name, out var value) ? value : null;
    }

    public class WaveProperties
    {
        public WaveAsset SourceAsset, BuiltAsset;
    }

    public class WaveAsset
    {
        public int SampleRate;
    }

    public static class PlatformSpecific
    {
        public static bool IsBigEndian(string platform)
        {
            var name = platform.ToUpperInvariant();
            return name == "PS3" || name == "XBOX360";
        }
    }
}
