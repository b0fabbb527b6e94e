using System.IO;

namespace Velneto.RISr2.r2Lib.util
{
    public static class FileHelper
    {
        /// <summary>Reads a whole file, also while another program (the editor) still has it open for writing.</summary>
        public static byte[] ReadAllBytes(string aPath)
        {
            using (FileStream stream = new FileStream(aPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (MemoryStream memory = new MemoryStream())
            {
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
