/*
 * Stores and retrieves named strings in the active drawing, under a two-level dictionary path in
 * the named objects dictionary: Melmevex_Apps, then Melmevex_StructureReports. A string is UTF-8
 * encoded, gzip-compressed, then split into binary chunks of at most 127 bytes that form an
 * Xrecord's data. Reading reverses this by joining the chunks, decompressing and decoding. Each
 * public entry point opens its own transaction on the active document's database. Errors raised
 * inside their try blocks are swallowed, so the call still commits or returns a fallback.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using Autodesk.AutoCAD.DatabaseServices;
using PipeNetworkStructureReport.Extensions;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace PipeNetworkStructureReport.Utilities
{
    abstract class CommandDefault
    {
        /// <summary>
        /// Key of the top-level entry in the named objects dictionary; the next constant names the
        /// child dictionary that holds the Xrecords.
        /// </summary>
        public const string GlobalRegistryKeyName = "Melmevex_Apps";
        public const string ApplicationNODKey = "Melmevex_StructureReports";

        /// <summary>
        /// The maximum chunk size
        /// </summary>
        public const int MaxChunckSize = 127;

        /// <summary>
        /// Deletes a drawing default value
        /// </summary>
        /// <param name="key">The key.</param>
        public static void DeleteCommandDefault(string key)
        {
            var db = AcadApp.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                // The named objects dictionary is opened for write although only reads follow; the
                // Xrecord itself is opened for write so it can be erased.
                var nod = (DBDictionary) tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                // A missing level makes GetAt throw into the empty catch, so deleting an absent
                // key silently does nothing.
                try
                {
                    var globalDict = (DBDictionary) tr.GetObject(nod.GetAt(GlobalRegistryKeyName), OpenMode.ForRead);
                    var dict = (DBDictionary) tr.GetObject(globalDict.GetAt(ApplicationNODKey), OpenMode.ForRead);

                    var xrec = (Xrecord) tr.GetObject(dict.GetAt(key), OpenMode.ForWrite);
                    xrec.Erase();
                }
                catch
                {
                    // ignored
                }
                
                // Commit runs even after a caught failure; the Erase only takes effect once
                // committed.
                tr.Commit();
            }
        }


        /// <summary>
        /// Gets the command dictionary.
        /// </summary>
        /// <param name="db">The database.</param>
        /// <param name="tr">The transaction.</param>
        /// <returns>DBDictionary.</returns>
        private static DBDictionary GetCommandDictionary(Database db, Transaction tr)
        {
            // ReSharper disable once RedundantCast
            var nod = (db.NamedObjectsDictionaryId.TryGetForRead() as DBDictionary);
            // Both levels are fetched or created in turn, so the returned dictionary always sits
            // at Melmevex_Apps / Melmevex_StructureReports.
            var dictCommand = GetOrCreateChildDictionary(tr, nod, GlobalRegistryKeyName);
            return GetOrCreateChildDictionary(tr, dictCommand, ApplicationNODKey);
        }

        /// <summary>
        /// Gets the or create child dictionary.
        /// </summary>
        /// <param name="tr">The transaction.</param>
        /// <param name="parentDict">The parent dictionary.</param>
        /// <param name="key">The key.</param>
        /// <returns>DBDictionary.</returns>
        private static DBDictionary GetOrCreateChildDictionary(Transaction tr, DBDictionary parentDict, string key)
        {
            DBDictionary dictionary;
            // An existing entry is reused only when it opens as a DBDictionary; an entry of
            // another type under the same key falls through and is replaced by a new dictionary.
            if ((parentDict.Contains(key) && ((dictionary = (parentDict.GetAt(key).TryGetForWrite() as DBDictionary)) != null)))
            {
                return dictionary;
            }

            // The parent may have been opened for read, as the named objects dictionary is in
            // GetCommandDictionary, and SetAt needs write access.
            if (!parentDict.IsWriteEnabled)
            {
                parentDict.UpgradeOpen();
            }
            var dictionary2 = new DBDictionary();
            parentDict.SetAt(key, dictionary2);
            // Registering the new dictionary with the transaction ties it to that transaction's
            // commit or abort.
            tr.AddNewlyCreatedDBObject(dictionary2, true);
            return dictionary2;
        }


        /// <summary>
        /// Writes a drawing long string.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public static void WriteDrawingLongString(string key, string value)
        {
            var db = AcadApp.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var dictCommand = GetCommandDictionary(db, tr);
                // Compression runs before the try, so an exception from it, such as a null value,
                // leaves the method without committing.
                var buf = StringToResultBuffer(value);
                try
                {
                    if (dictCommand.Contains(key))
                    {
                        // Replaces the whole chunk list of an existing Xrecord; if the entry is
                        // not an Xrecord, xrec is null, the assignment throws into the empty catch
                        // and nothing is written.
                        var xrec = dictCommand.GetAt(key).TryGetForWrite() as Xrecord;
                        xrec.Data = buf;
                    }
                    else
                    {
                        var xrec = new Xrecord { Data = buf };
                        dictCommand.SetAt(key, xrec);
                        tr.AddNewlyCreatedDBObject(xrec, true);
                    }
                }
                catch
                {
                    // ignored
                }

                tr.Commit();
            }
        }


        /// <summary>
        /// Reads a drawing long string.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>System.String.</returns>
        public static string ReadDrawingLongString(string key, string defaultValue)
        {
            // Starts as the fallback, returned when the key is missing, the entry is not an
            // Xrecord, or reading throws.
            var value = defaultValue;

            var db = AcadApp.DocumentManager.MdiActiveDocument.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                // Even a read may create the two dictionaries; they persist only if the commit
                // below is reached.
                var dictCommand = GetCommandDictionary(db, tr);
                try
                {
                    Xrecord xrec;
                    if (!dictCommand.Contains(key) || !((xrec = (dictCommand.GetAt(key).TryGetForRead() as Xrecord)) != null))
                    {
                        // Returning here disposes the transaction uncommitted, so any dictionaries
                        // just created by GetCommandDictionary are discarded.
                        return value;
                    }

                    // A decompression failure is handled inside ResultBufferToString and yields an
                    // empty string, not the default; a null Data makes ResultBufferToBytes throw
                    // into the catch instead, so the default survives.
                    value = ResultBufferToString(xrec.Data);
                }
                catch
                {
                    // ignored
                }
                tr.Commit();
            }

            return value;
        }

        /// <summary>
        /// Results the buffer to string.
        /// </summary>
        /// <param name="buf">The buf.</param>
        /// <returns>String.</returns>
        private static string ResultBufferToString(ResultBuffer buf)
        {
            // Stays empty when decompression or decoding fails.
            var buffer = string.Empty;

            // Called outside the try, so a cast or null-buffer failure propagates to the caller.
            var bytes = ResultBufferToBytes(buf);

            using (var stream = new MemoryStream(bytes))
            {
                try
                {
                    buffer = DecompressString(stream, Encoding.UTF8);
                }
                catch (System.Exception e)
                {
                    Utils.WriteErrorMessage(e, nameof(ResultBufferToString));
                }
            }

            return buffer;
        }

        /// <summary>
        /// Results the buffer to bytes.
        /// </summary>
        /// <param name="buf">The buf.</param>
        /// <returns>System.Byte[].</returns>
        internal static byte[] ResultBufferToBytes(ResultBuffer buf)
        {
            // Concatenates every chunk's bytes in buffer order, reversing BytesToResultBuffer;
            // chunks of 127, 127 and 46 bytes give back a 300-byte array.
            var bytes = new List<byte>();
            var enumerator = buf.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var current = enumerator.Current;
                // Each value must be a byte array, as written with DxfCode.BinaryChunk; any other
                // typed value throws InvalidCastException.
                bytes.AddRange((byte[])current.Value);

            }
            return bytes.ToArray();
        }

        /// <summary>
        /// Compresses the string.
        /// </summary>
        /// <param name="s">The s.</param>
        /// <param name="encoding">The encoding.</param>
        /// <returns>System.Byte[].</returns>
        private static byte[] CompressString(string s, Encoding encoding)
        {
            var bytes = encoding.GetBytes(s);
            return Compress(bytes);
        }

        /// <summary>
        /// Decompresses the specified source.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <returns>System.Byte[].</returns>
        private static byte[] Decompress(Stream source)
        {
            // Disposing the GZipStream also closes the source stream.
            using (var gzip = new GZipStream(source, CompressionMode.Decompress))
            {
                using (var retval = new MemoryStream())
                {
                    gzip.CopyTo(retval);
                    return retval.ToArray();
                }
            }
        }

        // ReSharper disable once RedundantNameQualifier
        private static string DecompressString(Stream source, System.Text.Encoding encoding)
        {
            // The decompressed bytes are decoded with the caller's encoding, UTF-8 on every path
            // here, matching StringToResultBuffer.
            var data = Decompress(source);
            return encoding.GetString(data);
        }

        /// <summary>
        /// Compresses the specified data.
        /// </summary>
        /// <param name="data">The data.</param>
        /// <returns>System.Byte[].</returns>
        private static byte[] Compress(byte[] data)
        {
            using (var outputStream = new MemoryStream())
            {
                using (var inputStream = new MemoryStream(data))
                {
                    // The GZipStream must be disposed before ToArray so the final compressed block
                    // and gzip footer are written; ToArray still works after that disposal closes
                    // outputStream.
                    using (var gzip = new GZipStream(outputStream, CompressionMode.Compress))
                    {
                        inputStream.CopyTo(gzip);
                    }
                }
                return outputStream.ToArray();
            }
        }

        /// <summary>
        /// Strings to result buffer.
        /// </summary>
        /// <param name="content">The content.</param>
        /// <returns>ResultBuffer.</returns>
        public static ResultBuffer StringToResultBuffer(string content)
        {
            // ReSharper disable once RedundantNameQualifier
            var compressed = CompressString(content, System.Text.Encoding.UTF8);
            // Produces the chunked layout that ResultBufferToString reads back through
            // ResultBufferToBytes and DecompressString.
            return BytesToResultBuffer(compressed);
        }

        /// <summary>
        /// Bytes to result buffer.
        /// </summary>
        /// <param name="bytes">The bytes.</param>
        /// <returns>ResultBuffer.</returns>
        public static ResultBuffer BytesToResultBuffer(byte[] bytes)
        {
            var buf = new ResultBuffer();
            // Splits into consecutive slices of MaxChunckSize bytes, the last possibly shorter:
            // 300 bytes give i = 0, 127, 254 and chunks of 127, 127 and 46 bytes; an empty array
            // yields an empty buffer.
            for (var i = 0; i < bytes.Length; i += MaxChunckSize)
            {
                int buffersize = System.Math.Min(bytes.Length - i, CommandDefault.MaxChunckSize);
                byte[] buffer = new byte[buffersize];
                System.Array.Copy(bytes, i, buffer, 0, buffersize);
                buf.Add(new TypedValue((int)DxfCode.BinaryChunk, buffer));
            }
            return buf;
        }
    }
}
