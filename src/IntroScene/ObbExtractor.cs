/*
 * Copies two Vuforia dataset files from the streaming assets folder into persistent data storage,
 * one file per pass with a frame's wait between them. AreExtracted is raised when the loop ends,
 * and IntroManager polls it before moving on. A file already at the target path is kept, and a
 * failed read stops the copying.
 */
using System.Collections;
using System.IO;
using UnityEngine;

namespace Albezo.Zenvirel.IntroScene
{
    public class ObbExtractor : MonoBehaviour
    {
        public bool AreExtracted { get; private set; }

        private void Start()
        {
            StartCoroutine(ExtractObbDatasets());
        }

        private IEnumerator ExtractObbDatasets()
        {
            var filesInObb = new[] {"CyneRo.dat", "CyneRo.xml"};

            foreach (var filename in filesInObb)
            {
                Debug.LogFormat("Try to extract {0}", filename);
                var uri = Path.Combine(Application.streamingAssetsPath, "Vuforia", filename);
                var outputFilePath = Path.Combine(Application.persistentDataPath, filename);

                // An existing copy is reused without comparing its contents, so it stays as it is
                // even if the packaged file changes.
                if (File.Exists(outputFilePath))
                {
                    Debug.LogFormat("{0} Already exists", filename);
                }
                else
                {
                    if (!Directory.Exists(Path.GetDirectoryName(outputFilePath)))
                        Directory.CreateDirectory(Path.GetDirectoryName(outputFilePath));

                    // Streaming assets are read through WWW rather than File, because on Android
                    // they sit inside the compressed package.
                    var www = new WWW(uri);
                    yield return www;

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Debug.LogWarningFormat("Something went wrong while extracting file {0} from obb: {1}", uri,
                            www.error);
                        www.Dispose();
                        // A dataset missing a file is of no use, so the rest is skipped, but the
                        // intro still moves on.
                        break;
                    }

                    Save(www, outputFilePath);
                    www.Dispose();
                    yield return new WaitForEndOfFrame();
                }
            }

            Debug.Log("Extraction completed");
            AreExtracted = true;
        }

        private void Save(WWW www, string outputPath)
        {
            // Replaces any file at outputPath. The existence check afterwards only decides which
            // message is logged.
            File.WriteAllBytes(outputPath, www.bytes);

            if (File.Exists(outputPath))
                Debug.Log("File successfully saved at: " + outputPath);
            else
                Debug.Log("Failure!! - File does not exist at: " + outputPath);
        }
    }
}
