/*
 * Starts the extractor as its own process, posts a game state to it the way the game would, then
 * reads back the Sample.txt it wrote and checks that normalization recovers the posted round and
 * health.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Xunit;
using CS2_Lights;

namespace CS2_Lights.Tests
{
    public class ExtractorTests
    {
        [Fact]
        public async Task GamePostReachesTheNormalizedData()
        {
            string samplePath = AppDomain.CurrentDomain.BaseDirectory + "\\Sample.txt";
            // Deleting first keeps a Sample.txt left over from an earlier run from passing the
            // test.
            File.Delete(samplePath);
            Process extractor = Process.Start("dotnet", "\"" + AppDomain.CurrentDomain.BaseDirectory + "CS2_Lights_Extractor_ToFile.dll\"");
            try
            {
                // POST AS THE GAME DOES, ONCE THE EXTRACTOR LISTENS
                HttpClient client = new HttpClient();
                // Retries cover the time the extractor takes to start listening: up to 100 failed
                // posts 100 ms apart, about 10 s. After that the exception propagates and the test
                // fails.
                for (int retry = 0; ; retry++)
                {
                    try
                    {
                        (await client.PostAsync("http://localhost:3000", new StringContent(GameDataTests.GameState(round: 12, health: 35)))).EnsureSuccessStatusCode();
                        break;
                    }
                    catch (HttpRequestException) when (retry < 100)
                    {
                        await Task.Delay(100);
                    }
                }

                // The extractor writes the file before it closes the response, so once the post
                // succeeds the file is there to read.
                GameDataTests.Normalize(File.ReadAllText(samplePath));
                Assert.Equal(12, ExtractAndStoreGameData.myNormalizedInputData.RoundNr);
                Assert.Equal(35, ExtractAndStoreGameData.myNormalizedInputData.HealthLevel);
            }
            finally
            {
                // The extractor loops forever, so it has to be killed even when an assert fails.
                extractor.Kill();
                extractor.WaitForExit();
            }
        }
    }
}
