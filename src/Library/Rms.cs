/*
 * Maps game file names onto two folders, read-only assets under Assets and writable saves under
 * Data, and stores small records there as whole files. loadRMS and saveRMS move raw byte arrays,
 * and the Int and String variants build on them. The String pair also passes its bytes through the
 * XOR encode and decode, so saved text is not stored as plain UTF-8.
 */
using System;
using System.IO;
using network;
using System.Text;

namespace Library
{
    public class Rms
    {
        /// <summary>
        /// Paths are relative to the working directory. They are joined with Path.Combine, so the
        /// folders are real folders on every system.
        /// </summary>
        private static String assestsDir = "Assets";

        private static String dataDir = "Data";
        public static byte[] key = new byte[] { 1, 2, 3, 4, 5, 6 };

        /// <summary>
        /// fileName must not be empty. A leading '/' is dropped and other slashes become the
        /// system's separator, so "/sound/3.wav" becomes "Assets/sound/3.wav" (Assets\sound\3.wav
        /// on Windows).
        /// </summary>
        public static string getResourcePath(string fileName)
        {
            if (fileName[0] == '/') fileName = fileName.Substring(1);
            return Path.Combine(assestsDir, fileName.Replace('/', Path.DirectorySeparatorChar));
        }

        /// <summary>
        /// Creates the data folder (and any sub-folder of fileName) on first use, so writes never
        /// fail for a missing directory.
        /// </summary>
        public static string getDataPath(string fileName)
        {
            if (fileName[0] == '/') fileName = fileName.Substring(1);
            string path = Path.Combine(dataDir, fileName.Replace('/', Path.DirectorySeparatorChar));
            string dir = Path.GetDirectoryName(path);
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }
            return path;
        }

        public static Stream getResourceAsStream(string fileName)
        {
            return new FileStream(getResourcePath(fileName), FileMode.Open, FileAccess.Read);
        }

        public static Stream getDataReadStream(string fileName)
        {
            return new FileStream(getDataPath(fileName), FileMode.Open, FileAccess.Read);
        }

        public static Stream getDataWriteStream(string fileName)
        {
            return new FileStream(getDataPath(fileName), FileMode.Create, FileAccess.Write);
        }

        public static void deleteRMS(string s)
        {
            File.Delete(getDataPath(s));
        }

        /// <summary>
        /// XORs each byte with key[i % key.Length] in place and returns the same array, so the
        /// caller's buffer is changed. Because XOR undoes itself, encode and decode do the same
        /// work, and applying one after the other restores the input.
        /// </summary>
        public static byte[] encode(byte[] data)
        {
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(data[i] ^ key[i % key.Length]);
            return data;
        }

        public static byte[] decode(byte[] data)
        {
            for (int i = 0; i < data.Length; i++) data[i] = (byte)(data[i] ^ key[i % key.Length]);
            return data;
        }

        /// <summary>
        /// Deletes a fixed list of saved records. File.Delete does not throw for a file that is
        /// already gone, and getDataPath has already created the folder.
        /// </summary>
        public static void clearAll()
        {
            deleteRMS("nj_arrow");
            deleteRMS("nj_effect");
            deleteRMS("nj_image");
            deleteRMS("nj_part");
            deleteRMS("nj_skill");
            deleteRMS("data");
            deleteRMS("dataVersion");
            deleteRMS("map");
            deleteRMS("mapVersion");
            deleteRMS("skill");
            deleteRMS("skillVersion");
            deleteRMS("item");
            deleteRMS("itemVersion");
        }

        /// <summary>
        /// Tries an asset first, at a path built from the zoom level: for example, zoom 2 and name
        /// "map" open Assets/x2/x2/Smallmap.png. Only if that open throws does it read Data/map.
        /// The whole file is read at once, sized by avalable, and any failure, including a missing
        /// save, returns null.
        /// </summary>
        public static byte[] loadRMS(string name)
        {
            try
            {
                CRes.println("Load RMS: " + name);
                Stream stream;
                try
                {
                    stream = getResourceAsStream("x" + mGraphics.zoomLevel + "/x" + mGraphics.zoomLevel + "/Small" + name + ".png");
                }
                catch (Exception)
                {
                    stream = getDataReadStream(name);
                }
                MyDataInputStream dis = new MyDataInputStream(stream);
                byte[] tam = new byte[dis.avalable()];
                dis.readFully(tam, 0, tam.Length);
                dis.close();
                return tam;
            }
            catch (Exception)
            {

            }
            return null;
        }

        /// <summary>
        /// Only the first byte counts, and it is read as signed, so a saved 200 loads as -56. A
        /// missing or unreadable record also returns -1, the same as a saved -1.
        /// </summary>
        public static int loadRMSInt(string name)
        {
            byte[] tam = loadRMS(name);
            if (tam == null) return -1;
            return (sbyte)tam[0];
        }

        /// <summary>
        /// Undoes the XOR applied by saveRMSString, then decodes UTF-8; if decoding throws, it
        /// falls back to SupportClass.ToCharArray on the decoded bytes.
        /// </summary>
        public static string loadRMSString(string name)
        {
            byte[] tam = loadRMS(name);
            if (tam == null) return null;
            tam = decode(tam);
            try
            {
                return System.Text.Encoding.GetEncoding("UTF-8").GetString(tam, 0, tam.Length);
            }
            catch (Exception)
            {

            }
            return new String(SupportClass.ToCharArray(tam));
        }

        /// <summary>
        /// Creates or truncates the file, so the old content is lost before the new bytes are
        /// written. Write errors are logged rather than thrown, and errors while closing are
        /// ignored.
        /// </summary>
        public static void saveRMS(string name, byte[] ab)
        {
            if (name == null) return;
            CRes.println("Save RMS: " + name);
            MyDataOutputStream dos = null;
            try
            {
                dos = new MyDataOutputStream(getDataWriteStream(name));
                dos.write(ab, 0, ab.Length);
                dos.flush();
            }
            catch (Exception e)
            {
                SupportClass.WriteStackTrace(e);
            }
            finally
            {
                try
                {
                    dos.close();
                }
                catch (Exception)
                {

                }
            }

        }

        /// <summary>
        /// Keeps only the low 8 bits of val, so values outside -128..127 do not round-trip through
        /// loadRMSInt.
        /// </summary>
        public static void saveRMSInt(string name, int val)
        {
            saveRMS(name, new byte[]{(byte)val});
        }

        public static void saveRMSString(string name, string val)
        {
            saveRMS(name, encode(Encoding.GetEncoding("UTF-8").GetBytes(val)));
        }
    }
}
