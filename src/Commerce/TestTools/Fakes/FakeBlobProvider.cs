/*
 * Simulates blob storage in memory for tests. Blobs are looked up in one static dictionary, keyed
 * by the provider's path prefix joined with the blob URI path and compared case-insensitively.
 * Every provider instance therefore shares the same store, and Clear empties it for all of them.
 * GetBlob returns the entry found for the key, or otherwise a new blob with no content. A blob
 * keeps its bytes in its own field, filled by Write or when a stream from OpenWrite is closed; that
 * also puts the blob in the store under its key. OpenRead throws while nothing has been written.
 * Delete removes either one key or every key under a container.
 */
using EPiServer.Framework;
using EPiServer.Framework.Blobs;
using EPiServer.Web;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;

namespace EPiServer.Commerce.TestTools.Fakes
{
    public class FakeBlobProvider : BlobProvider
    {
        public FakeBlobProvider()
            : this("[appDataPath]\\blobs")
        {
        }

        public FakeBlobProvider(string path)
        {
            // The path is rebased to a physical path, and that path becomes the prefix of every
            // blob key.
            KeyPrefix = VirtualPathUtilityEx.RebasePhysicalPath(path);
        }

        public string KeyPrefix { get; private set; }

        [Obsolete("This method only be called when the provider is configured from classic web configuration")]
        public override void Initialize(string name, NameValueCollection config)
        {
            // A configured path overrides the one set in the constructor; in both cases a null or
            // empty prefix is rejected.
            if (config.Get("path") != null)
            {
                KeyPrefix = VirtualPathUtilityEx.RebasePhysicalPath(config.Get("path"));
            }
            Validator.ThrowIfNullOrEmpty("path", KeyPrefix);

            base.Initialize(name, config);
        }

        public override Blob GetBlob(Uri id)
        {
            var key = GetBlobKey(id);
            // On a miss, a new FakeBlob with no content is returned, so OpenRead on it throws
            // until something is written to it; writing puts it in the store.
            if (!_blobs.TryGetValue(key, out var fakeBlob))
            {
                fakeBlob = new FakeBlob(id, key);
            }
            return fakeBlob;
        }

        public override Blob CreateBlob(Uri id, string extension)
        {
            // A fresh identifier is built under the given container with the given extension, then
            // looked up the same way GetBlob does.
            return GetBlob(Blob.NewBlobIdentifier(id, extension));
        }

        public override void Delete(Uri id)
        {
            // Segments tell a container from a single blob. For a path /abc the segments are "/"
            // and "abc" (2, a container). For /abc/f.png they are "/", "abc/" and "f.png" (3, one
            // blob). Any other count deletes nothing.
            if (id.Segments.Length == 2)
            {
                //The provider will try to remove a full virtual container, simulating that here by deleting 
                //everything that starts with the physical directory the folder represents.
                var simulatedDirectory = this.GetBlobKey(id) + Path.DirectorySeparatorChar;
                // A new dictionary is built rather than removing entries in place, and it keeps
                // the case-insensitive comparer.
                _blobs =
                    _blobs.Where(kv => !kv.Value.BlobKey.StartsWith(simulatedDirectory, StringComparison.OrdinalIgnoreCase))
                        .ToDictionary(kv => kv.Key, kv => kv.Value, _blobs.Comparer);
            }
            else if (id.Segments.Length == 3)
            {
                var key = GetBlobKey(id);
                _blobs.Remove(key);
            }
        }

        public static void Clear()
        {
            _blobs.Clear();
        }

        private string GetBlobKey(Uri id)
        {
            // The leading slash is dropped so Path.Combine appends the URI path to the prefix
            // instead of returning the rooted path on its own.
            return Path.Combine(KeyPrefix, id.AbsolutePath.Substring(1));
        }

        /// <summary>
        /// Static, so it is shared by all provider instances and persists across tests until Clear
        /// runs.
        /// </summary>
        static Dictionary<string, FakeBlob> _blobs = new Dictionary<string, FakeBlob>(
                StringComparer.OrdinalIgnoreCase);

        private class FakeBlob : Blob
        {
            private byte[] _content;

            public FakeBlob(Uri id, string blobKey)
                : base(id)
            {
                this.BlobKey = blobKey;
                _content = null;
            }

            public string BlobKey { get; private set; }

            public override Stream OpenRead()
            {
                if (_content == null)
                {
                    throw new FileNotFoundException("The file does not exist.", BlobKey);
                }
                // The stream is opened over the stored bytes with writing disabled, so readers
                // cannot change the blob.
                return new MemoryStream(_content, false);
            }

            public override Stream OpenWrite()
            {
                // Bytes written to this stream reach the blob only when the stream is closed.
                return new FakeBlobWriter(this);
            }

            public override void Write(Stream data)
            {
                _blobs[BlobKey] = this;
                // A MemoryStream is copied whole by ToArray, regardless of its position; any other
                // stream is copied from its current position to its end.
                if (data is MemoryStream)
                {
                    _content = (data as MemoryStream).ToArray();
                    return;
                }
                using (MemoryStream stream = new MemoryStream())
                {
                    data.CopyTo(stream);
                    _content = stream.ToArray();
                }
            }

            private class FakeBlobWriter : MemoryStream
            {
                private readonly FakeBlob _blob;
                private int _isClosed;

                public FakeBlobWriter(FakeBlob blob)
                    : base(4096)
                {
                    _blob = blob;
                    _isClosed = 0;
                }

                public override void Close()
                {
                    // Only the first Close copies the bytes into the blob, so a repeated Close or
                    // a Dispose after Close commits only once.
                    if (Interlocked.Exchange(ref _isClosed, 1) == 0) // interlocked Gets+Sets the result should always be 0, the first time through course.
                    {
                        _blob.Write(this);
                    }
                    base.Close();
                }
            }
        }
    }
}
