using System.IO;

namespace LAGame.Tests
{
    static class TempSave
    {
        // Writes data/userdata.json in a new temporary folder and gives the file's path.
        public static string Make(string json)
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "data");
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, "userdata.json");
            File.WriteAllText(path, json);
            return path;
        }
    }
}
