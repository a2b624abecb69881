// A plain stand-in of the platform's types in the namespace EPiServer.Framework.Blobs, written from how src/ uses them.
using System;
using System.Collections.Specialized;
using System.IO;

namespace EPiServer.Framework.Blobs
{
    public abstract class BlobProvider
    {
        public virtual void Initialize(string name, NameValueCollection config)
        {
        }

        public abstract Blob GetBlob(Uri id);

        public abstract Blob CreateBlob(Uri id, string extension);

        public abstract void Delete(Uri id);
    }

    public abstract class Blob
    {
        protected Blob(Uri id)
        {
            ID = id;
        }

        public Uri ID { get; }

        public static Uri NewBlobIdentifier(Uri id, string extension)
        {
            return new Uri(id.AbsoluteUri.TrimEnd('/') + "/" + Guid.NewGuid().ToString("N") + extension);
        }

        public abstract Stream OpenRead();

        public abstract Stream OpenWrite();

        public abstract void Write(Stream data);
    }
}
