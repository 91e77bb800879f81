/*
 * Stores string settings in the active drawing, one Xrecord per key, inside a sub-dictionary of
 * the named objects dictionary that is keyed by ApplicationNODKey. Writing encodes the string as
 * UTF-8, GZip-compresses it, and splits the bytes into binary-chunk typed values of at most
 * MaxChunckSize bytes. Reading joins the chunks in buffer order and decompresses them. Each public
 * method opens its own transaction on the MdiActiveDocument database and commits it, even after a
 * failure inside its try blocks has been logged or ignored. Deleting removes only the Xrecord and
 * leaves the application dictionary in place.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Civil;
using RenvaLia.Extensions.AutoCAD;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace RenvaLia.Utilities
{
    /// <summary>
    /// A library of command default functions used to read, store, and delete program configuration settings
    /// </summary>
    internal abstract class CommandDefault
    {
        public const string GlobalRegistryKeyName = "MELMEVEX";

        public const string ApplicationNODKey = "MelmevexServiceConnections";

        /// <summary>
        /// This is the upper bound on bytes per BinaryChunk typed value in BytesToResultBuffer.
        /// </summary>
        public const int MaxChunckSize = 127;

        /// <summary>
        /// Deletes the command default with the specified key from the drawing's application dictionary
        /// </summary>
        /// <param name="key">The key.</param>
        public static void DeleteCommandDefault(string key)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var namedObjecDict = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);


                try
                {
                    // GetAt throws when a key is missing, so the empty catches turn a missing
                    // application dictionary or setting into a no-op that still commits.
                    var appNodId = namedObjecDict.GetAt(ApplicationNODKey);
                    var appDict = (DBDictionary)tr.GetObject(appNodId, OpenMode.ForRead);

                    try
                    {
                        var xrecordId = appDict.GetAt(key);
                        var xrecord = (Xrecord)tr.GetObject(xrecordId, OpenMode.ForWrite);
                        // The erase takes effect only through the Commit that follows.
                        xrecord.Erase();
                    }
                    catch { }
                }
                catch { }

                tr.Commit();
            }

        }

        /// <summary>
        /// Writes the drawing long string.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public static void WriteDrawingLongString(string key, string value)
        {

            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                DBDictionary namedObjectDict = db.NamedObjectsDictionaryId.TryGetForWrite() as DBDictionary;
                // If the dictionary cannot be opened, the error is reported and the empty
                // transaction is committed before returning.
                if (namedObjectDict == null)
                {
                    Utils.WriteErrorMessage("Unable to get the Named Object Dictionary of the current Database.", nameof(WriteDrawingLongString));
                    tr.Commit();
                    return;
                }

                try
                {

                    // The application dictionary is created on the first write to a drawing.
                    var appDict = GetOrCreateDict(namedObjectDict, ApplicationNODKey);

                    //Need to chunk data into ResultBuffer
                    var resultBuffer = StringToResultBuffer(value);


                    Xrecord xrecordToWrite = null;
                    // An existing Xrecord keeps its identity and only has its data replaced.
                    // Otherwise a new Xrecord is stored under the key.
                    if (appDict.Contains(key) && (xrecordToWrite = appDict.GetAt(key).TryGetForWrite() as Xrecord) != null)
                    {
                        xrecordToWrite.Data = resultBuffer;
                    }
                    else
                    {
                        Xrecord xrecord = new Xrecord
                        {
                            Data = resultBuffer
                        };

                        appDict.SetAt(key, xrecord);
                        // The new Xrecord is registered with the transaction so that it is
                        // committed together with the dictionary entry.
                        tr.AddNewlyCreatedDBObject(xrecord, true);
                    }
                }
                catch (Exception ex)
                {
                    Utils.WriteErrorMessage(ex, nameof(WriteDrawingLongString));
                }

                // The transaction is committed even after an exception has been logged.
                tr.Commit();
            }
        }

        /// <summary>
        /// Reads the string from custom object data.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>System.String.</returns>
        public static string ReadDrawingLongString(string key, string defaultValue)
        {
            // The default value is returned when the dictionary, key or Xrecord is missing, and
            // when any exception reaches the empty catch, such as an Xrecord with null data.
            string resultString = defaultValue;

            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                try
                {

                    DBDictionary namedObjectDict = db.NamedObjectsDictionaryId.TryGetForRead() as DBDictionary;
                    if (namedObjectDict == null)
                    {
                        Utils.WriteErrorMessage("Unable to get the Named Object Dictionary of the current Database.", nameof(ReadDrawingLongString));
                    }
                    else if (!namedObjectDict.Contains(ApplicationNODKey))
                    {
                        Utils.WriteDebugMessage($"Unable to get the Application NOD:{ApplicationNODKey}", nameof(ReadDrawingLongString));
                    }
                    else
                    {
                        DBDictionary appDict = namedObjectDict.GetAt(ApplicationNODKey).TryGetForRead() as DBDictionary;

                        if (appDict == null)
                        {
                            Utils.WriteDebugMessage($"Unable to get the read the Application NOD:{ApplicationNODKey}", nameof(ReadDrawingLongString));
                        }
                        else if (!appDict.Contains(key))
                        {
                            Utils.WriteDebugMessage($"Dictionary does not contain: {key}", nameof(ReadDrawingLongString));
                        }
                        else
                        {
                            Xrecord xRecord = null;
                            if ((xRecord = appDict.GetAt(key).TryGetForRead() as Xrecord) != null)
                            {
                                // If decompression fails, ResultBufferToString logs the error and
                                // returns an empty string, so the result is empty rather than the
                                // default value.
                                var stringBuffer = ResultBufferToString(xRecord.Data);
                                resultString = stringBuffer;
                            }
                        }
                    }

                }
                catch
                {

                }

                tr.Commit();
            }

            return resultString;
        }

        static string ResultBufferToString(ResultBuffer buf)
        {
            if (buf == null)
            {
                // A null buffer throws here; inside ReadDrawingLongString that exception is
                // swallowed, and the default value is returned.
                throw new ArgumentNullException("ResultBuffer buffer");
            }

            string resultString = string.Empty;

            byte[] result = ResultBufferToBytes(buf);

            using (var memoryStream = new MemoryStream(result))
            {
                try
                {
                    resultString = DecompressString(memoryStream, Encoding.UTF8);
                }
                catch (Exception ex)
                {
                    Utils.WriteErrorMessage(ex, nameof(ResultBufferToString));
                }
            }

            return resultString;
        }

        internal static byte[] ResultBufferToBytes(ResultBuffer buf)
        {
            if (buf == null)
            {
                throw new ArgumentNullException("ResultBuffer buffer");
            }

            var byteList = new List<byte>();

            var enumerator = buf.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var tVal = enumerator.Current;
                // Every typed value is cast to byte[], so a buffer holding any non-binary entry
                // throws InvalidCastException. Chunks are joined in order, which reverses the
                // split in BytesToResultBuffer.
                byteList.AddRange((byte[])tVal.Value);
            }

            return byteList.ToArray();
        }

        static byte[] CompressString(string s, Encoding encoding)
        {
            return Compress(encoding.GetBytes(s));
        }

        static byte[] Decompress(Stream source)
        {
            using (var gz = new GZipStream(source, CompressionMode.Decompress))
            {
                using (var outStream = new MemoryStream())
                {
                    // The whole decompressed stream is copied into memory before it is converted
                    // to text.
                    gz.CopyTo(outStream);
                    return outStream.ToArray();
                }
            }
        }

        static string DecompressString(Stream source, Encoding encoding)
        {
            return encoding.GetString(Decompress(source));
        }

        static byte[] Compress(byte[] data)
        {
            using (var outStream = new MemoryStream())
            {
                using (var inStream = new MemoryStream(data))
                {
                    // Disposing the GZipStream writes the GZip footer, so outStream.ToArray must
                    // run after this block. MemoryStream.ToArray still works after the stream has
                    // been disposed.
                    using (var gz = new GZipStream(outStream, CompressionMode.Compress))
                    {
                        inStream.CopyTo(gz);
                    }
                }

                return outStream.ToArray();
            }
        }

        public static ResultBuffer StringToResultBuffer(string content)
        {
            // A null content string makes Encoding.GetBytes throw before anything is written.
            var compressedBytes = CompressString(content, Encoding.UTF8);
            return BytesToResultBuffer(compressedBytes);
        }

        public static ResultBuffer BytesToResultBuffer(byte[] bytes)
        {
            var resultBuf = new ResultBuffer();

            // For example, 300 bytes give chunks of 127, 127 and 46 bytes, starting at offsets 0,
            // 127 and 254. An empty array gives an empty buffer.
            for (int i = 0; i < bytes.Length; i += MaxChunckSize)
            {
                int remainingBytes = bytes.Length - i;
                // The last chunk is shortened to the remaining bytes so that Array.Copy never
                // reads past the end.
                int newLength = Math.Min(remainingBytes, MaxChunckSize);

                var chunkBytes = new byte[newLength];

                Array.Copy(bytes, i, chunkBytes, 0, newLength);

                resultBuf.Add(new TypedValue((int)DxfCode.BinaryChunk, chunkBytes));
            }

            return resultBuf;
        }

        /// <summary>
        /// Gets or creates a DBDictionary for the given key if it does not already exist.
        /// </summary>
        /// <param name="nod">The parent named object dictionary.</param>
        /// <param name="key">The key of the dictionary to get or create.</param>
        /// <returns>A DBDictionary that can be used to store settings.</returns>
        private static DBDictionary GetOrCreateDict(DBDictionary nod, string key)
        {
            DBDictionary dbDict = null;
            // An existing entry is reused only if it opens for write as a DBDictionary. Otherwise
            // a new dictionary is stored under the same key.
            if (nod.Contains(key) && (dbDict = nod.GetAt(key).TryGetForWrite() as DBDictionary) != null)
                return dbDict;

            dbDict = new DBDictionary();
            // The new dictionary is added to the top transaction of the dictionary's database.
            nod.SetAt(key, dbDict);
            // This needs a transaction already running on the parent's database and a parent
            // dictionary that is open for write; WriteDrawingLongString meets both conditions.
            nod.Database.TransactionManager.AddNewlyCreatedDBObject(dbDict, true);
            return dbDict;
        }
    }
}
