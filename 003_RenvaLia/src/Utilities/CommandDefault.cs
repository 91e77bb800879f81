/*
 * Stores strings in the active drawing, one Xrecord per key, inside an application dictionary
 * under the Named Objects Dictionary. Writing gzip-compresses the UTF-8 text and splits the bytes
 * into binary chunks of at most MaxChunckSize bytes. Reading joins the chunks, decompresses and
 * decodes them, and falls back to a caller-supplied default when any level of the dictionary path
 * is missing. Every public method works on the MdiActiveDocument database and opens and commits
 * its own transaction.
 */
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using RenvaLia.Extensions.AutoCAD;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace RenvaLia.Utilities
{
    internal abstract class CommandDefault
    {
        // ReSharper disable once InconsistentNaming
        public const string GlobalRegistryKeyName = "MELMEVEX";
        // ReSharper disable once InconsistentNaming
        public const string ApplicationNODKey = "MelmevexServiceConnections";

        /// <summary>
        /// Binary group code 1004 values hold at most 127 bytes each, so the data is split at this
        /// size.
        /// </summary>
        public const int MaxChunckSize = 127;

        public static void DeleteCommandDefault(string key)
        {
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var t = db.TransactionManager.StartTransaction())
            {
                var nod = (DBDictionary)t.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                // If the application dictionary or the key is absent, the lookup throws and the
                // exception is swallowed. The transaction is still committed, so deleting a
                // missing key quietly does nothing.
                try
                {
                    var dict = (DBDictionary)t.GetObject(nod.GetAt(ApplicationNODKey), OpenMode.ForRead);
                    try
                    {
                        var xrec = (Xrecord)t.GetObject(dict.GetAt(key), OpenMode.ForWrite);
                        xrec.Erase();
                    }
                    catch
                    {
                        // ignored
                    }
                }
                catch
                {
                    // ignored
                }

                t.Commit();
            }
        }

        public static void WriteDrawingLongString(string key, string value)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var db = doc.Database;
            using (var t = db.TransactionManager.StartTransaction())
            {
                // Without a Named Objects Dictionary, an error is written and the empty
                // transaction is committed before returning.
                if (db.NamedObjectsDictionaryId.TryGetForWrite() is not DBDictionary nod)
                {
                    Utils.WriteErrorMessage("Unable to get the Named Object Dictionary of the current Database.");
                    t.Commit();
                    return;
                }

                try
                {
                    // The application dictionary is created on the first write.
                    var appDict = GetOrCreateDict(nod, ApplicationNODKey);
                    var buf = StringToResultBuffer(value);
                    // An existing Xrecord under the key has its data replaced in place. Otherwise
                    // a new Xrecord is set under the key and registered with the transaction so it
                    // is committed along with the dictionary change.
                    if (appDict.Contains(key) && appDict.GetAt(key).TryGetForWrite() is Xrecord x)
                    {
                        x.Data = buf;
                    }
                    else
                    {
                        Xrecord newXrec = new() { Data = buf };
                        appDict.SetAt(key, newXrec);
                        t.AddNewlyCreatedDBObject(newXrec, true);
                    }
                }
                catch (System.Exception e)
                {
                    Utils.WriteErrorMessage(e, nameof(WriteDrawingLongString));
                }

                // The transaction is committed even after a reported exception, so changes made
                // before the failure, such as a newly created application dictionary, are kept.
                t.Commit();
            }
        }

        public static string ReadDrawingLongString(string key, string defaultValue)
        {
            // The default comes back unchanged when the application dictionary or the key is
            // missing, when the entry is not an Xrecord, or when an exception is swallowed. A
            // failed decompression instead yields an empty string from ResultBufferToString.
            var value = defaultValue;
            var db = Application.DocumentManager.MdiActiveDocument.Database;
            using (var t = db.TransactionManager.StartTransaction())
            {
                try
                {
                    if (db.NamedObjectsDictionaryId.TryGetForRead() is not DBDictionary nod)
                    {
                        Utils.WriteErrorMessage("Unable to get the Named Object Dictionary of the current Database.");
                    }
                    else
                    {
                        if (!nod.Contains(ApplicationNODKey))
                        {
                            Utils.WriteDebugMessage("Unable to get the Application NOD:MelmevexServiceConnections");
                        }
                        else
                        {
                            if (nod.GetAt(ApplicationNODKey).TryGetForRead() is not DBDictionary appDict)
                            {
                                Utils.WriteDebugMessage("Unable to get the read the Application NOD:MelmevexServiceConnections");
                            }
                            else
                            {
                                if (!appDict.Contains(key))
                                {
                                    Utils.WriteDebugMessage($"Dictionary does not contain: {key}");
                                }
                                else
                                {
                                    if (appDict.GetAt(key).TryGetForRead() is Xrecord x)
                                    {
                                        value = ResultBufferToString(x.Data);
                                    }
                                }
                            }
                        }
                    }
                }
                catch
                {
                    // ignored
                }

                t.Commit();
            }

            return value;
        }

        /// <summary>
        /// Reverses StringToResultBuffer: the chunks are joined into one byte array, then gunzipped
        /// and decoded as UTF-8. Decompression errors are reported and give an empty string, and a
        /// null buffer throws.
        /// </summary>
        private static string ResultBufferToString(ResultBuffer buf)
        {
            if (buf == null)
            {
                throw new System.ArgumentNullException($"{nameof(ResultBuffer)} buffer");
            }

            var text = string.Empty;

            var bytes = ResultBufferToBytes(buf);
            using (MemoryStream memoryStream = new(bytes))
            {
                try
                {
                    text = DecompressString(memoryStream, System.Text.Encoding.UTF8);
                }
                catch (System.Exception e)
                {
                    Utils.WriteErrorMessage(e, nameof(ResultBufferToString));
                }
            }
            return text;
        }

        /// <summary>
        /// Concatenates the values of all entries in order. Any entry whose value is not a byte
        /// array makes the cast throw.
        /// </summary>
        internal static byte[] ResultBufferToBytes(ResultBuffer buf)
        {
            if (buf == null)
            {
                throw new System.ArgumentNullException($"{nameof(ResultBuffer)} buffer");
            }

            List<byte> newBytes = [];
            var enumerator = buf.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var tv = enumerator.Current;
                newBytes.AddRange((byte[])tv.Value);
            }

            return newBytes.ToArray();
        }

        private static byte[] CompressString(string s, System.Text.Encoding encoding)
        {
            return Compress(encoding.GetBytes(s));
        }

        private static byte[] Decompress(Stream source)
        {
            using (GZipStream gzipStream = new(source, CompressionMode.Decompress))
            {
                using (MemoryStream outStream = new())
                {
                    gzipStream.CopyTo(outStream);
                    return outStream.ToArray();
                }
            }
        }

        private static string DecompressString(Stream source, System.Text.Encoding encoding)
        {
            return encoding.GetString(Decompress(source));
        }

        /// <summary>
        /// The GZipStream is disposed before ToArray so that the gzip trailer is written into
        /// compressedStream. MemoryStream.ToArray still works after that disposal has closed the
        /// stream.
        /// </summary>
        private static byte[] Compress(byte[] data)
        {
            using (var compressedStream = new MemoryStream())
            {
                using (var zipStream = new MemoryStream(data))
                {
                    using (GZipStream gzipStream = new(compressedStream, CompressionMode.Compress))
                    {
                        zipStream.CopyTo(gzipStream);
                    }
                }

                return compressedStream.ToArray();
            }
        }

        /// <summary>
        /// Inverse of ResultBufferToString: the UTF-8 bytes are gzip-compressed, then split into
        /// 1004 binary entries.
        /// </summary>
        public static ResultBuffer StringToResultBuffer(string content)
        {
            var compressedBuffer = CompressString(content, System.Text.Encoding.UTF8);
            var buf = BytesToResultBuffer(compressedBuffer);
            return buf;
        }

        public static ResultBuffer BytesToResultBuffer(byte[] bytes)
        {
            ResultBuffer result = [];
            // Trace: 300 bytes give i = 0, 127 and 254 with sizes 127, 127 and 46. An empty array
            // gives an empty ResultBuffer.
            for (var i = 0; i < bytes.Length; i += MaxChunckSize)
            {
                var size = System.Math.Min(bytes.Length - i, MaxChunckSize);
                var chunk = new byte[size];
                System.Array.Copy(bytes, i, chunk, 0, size);
                result.Add(new(1004, chunk));
            }

            return result;
        }

        /// <summary>
        /// If the entry under key opens for write as a dictionary, it is returned. Otherwise a new
        /// dictionary is set under key and added to the top transaction, which is the caller's. The
        /// nod argument must already be open for write.
        /// </summary>
        private static DBDictionary GetOrCreateDict(DBDictionary nod, string key)
        {
            if (nod.Contains(key) && nod.GetAt(key).TryGetForWrite() is DBDictionary d)
            {
                return d;
            }

            DBDictionary newDict = new();
            nod.SetAt(key, newDict);
            nod.Database.TransactionManager.AddNewlyCreatedDBObject(newDict, true);
            return newDict;
        }
    }
}
