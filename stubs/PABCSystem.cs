// Stand-in for the outside library PABCSystem, which no registry serves: file text and console
// output.
using System.IO;
using System.Text;

namespace PABCSystem
{
    public static class PABCSystem
    {
        public static string ReadAllText(string path, Encoding encoding) => File.ReadAllText(path, encoding);

        public static void WriteAllText(string path, string text, Encoding encoding) => File.WriteAllText(path, text, encoding);

        public static void Writeln(params object[] args) => System.Console.WriteLine(string.Concat(args));
    }
}
