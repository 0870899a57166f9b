/*
 * Turns the gesture file that sits beside a source wave into a binary marker table in the output
 * directory, with one record per marker, sorted by crop position. Run works out both paths from
 * InputFile and writes nothing if there is no source gesture. If the gesture has no markers, it
 * empties any earlier output. Otherwise it writes each record in the byte order of the build
 * platform.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using audAssetBuilderCommon;
using Gesturelib;
using rage.ToolLib.Writer;

namespace audGestureBuilder
{
    internal class GestureBuilder : WaveBuildBase
    {
        public GestureBuilder(string[] args)
            : base(args)
        {
        }

        public override void Run()
        {
            if (InputFile == null)
            {
                return;
            }

            //We don't need the .processed extensions is we're just loading the source gestures
            string sourceFile = Regex.Replace(InputFile, @"\.processed", string.Empty, RegexOptions.IgnoreCase);
            // For an InputFile of dir/a.processed.wav, the source read is dir/a.gesture, while the
            // output below keeps the suffix as OutputDirectory/a.processed.gesture.
            string gestureFilename = Path.GetFileNameWithoutExtension(sourceFile) + ".gesture";
            string gestureFullPath = Path.Combine(Path.GetDirectoryName(sourceFile), gestureFilename);

            string tempFile = Path.GetFileNameWithoutExtension(InputFile) + ".gesture";
            string tempFullPath = Path.Combine(OutputDirectory, tempFile);

            // When there is no source gesture, nothing is written and any earlier output is left
            // as it is.
            if (!File.Exists(gestureFullPath))
            {
                return;
            }

            var serializer = new bwGestureSerializer();
            bwGestureFile gesture = serializer.DeSerializeObject(gestureFullPath);

            if (!gesture.Markers.Any())
            {
                //Don't output empty gestures
                Console.WriteLine("Skipping gesture file with no markers: " + tempFullPath);

                //Clear the old file to make sure we don't reuse it from a previous build
                if (File.Exists(tempFullPath))
                {
                    Console.WriteLine("Clearing temp file: " + tempFullPath);
                    // Opening with append set to false cuts the file to zero bytes, so no records
                    // from an earlier build remain.
                    var emptyFileWriter = new StreamWriter(tempFullPath, false);
                    emptyFileWriter.Close();
                }
                return;
            }

            Console.WriteLine("Building gesture file: " + tempFullPath);

            var fStream = new FileStream(tempFullPath, FileMode.Create, FileAccess.Write);
            try
            {
                // The platform decides whether every number in the record is written big-endian.
                var bWriter = new rage.ToolLib.Writer.BinaryWriter(fStream, PlatformSpecific.IsBigEndian(Platform));

                IOrderedEnumerable<bwGestureMarker> orderedMarkers = from marker in gesture.Markers orderby marker.CropPosition select marker;

                // Crop positions are in source samples, so they are rescaled to the built rate: a
                // source at 44100 built at 22050 gives 0.5, and a crop of 1001 becomes 500 after
                // the cast truncates.
                float ratio = (float)WaveProperties.BuiltAsset.SampleRate / WaveProperties.SourceAsset.SampleRate;

                foreach (var marker in orderedMarkers)
                {
                    uint cropPosition = (uint)(marker.CropPosition * ratio);
                    // Only the text after the first ':' is hashed, so "x:Wave" gives "Wave", and a
                    // name with no colon is used whole because IndexOf returns -1.
                    string name = marker.Name.Substring(marker.Name.IndexOf(':') + 1);

                    var hash = new rage.ToolLib.Hash()
                    {
                        Value = name
                    };

                    // The order of these writes sets the record layout: name hash, crop position,
                    // then the clip fields.
                    bWriter.Write(hash.Key);
                    bWriter.Write(cropPosition);
                    bWriter.Write(marker.Clip.StartFrame);
                    bWriter.Write(marker.Clip.EndFrame);
                    bWriter.Write(marker.Clip.Rate);
                    bWriter.Write(marker.Clip.MaxWeight);
                    bWriter.Write(marker.Clip.BlendInTime);
                    bWriter.Write(marker.Clip.BlendOutTime);

                    // The test uses the full name, including any prefix before ':', and ignores
                    // case; the result is stored as a 1 or 0 in the last field of the record.
                    var autorefire = marker.Name.ToUpper().StartsWith("G_S");
                    uint autorefireValue = autorefire ? 1u : 0u;
                    bWriter.Write(autorefireValue);
                }

                bWriter.Flush();
                bWriter.Close();
                fStream.Close();
            }
            catch
            {
                // A failed write leaves no partial file behind, and the exception goes on to the
                // caller.
                fStream.Close();
                File.Delete(tempFullPath);
                throw;
            }
        }
    }
}
