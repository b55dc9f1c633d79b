using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DALVITIX
{
    // handle based text file reading (ImptDatabase); a byte order mark decides the encoding, else the ANSI code page
    class EnLib
    {
        private Dictionary<int, StreamReader> files = new Dictionary<int, StreamReader>();
        private int lastHandle;

        public int EnFileOpenReadMode(string fileName)
        {
            StreamReader sr = new StreamReader(fileName, Encoding.Default, true);
            files.Add(++lastHandle, sr);
            return lastHandle;
        }

        public StringBuilder EnFileReadToEnd(int handle)
        {
            return new StringBuilder(files[handle].ReadToEnd());
        }

        public void EnFileClose(int handle)
        {
            StreamReader sr;
            if (files.TryGetValue(handle, out sr))
            {
                sr.Close();
                files.Remove(handle);
            }
        }
    }
}
