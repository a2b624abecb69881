/*
 * Media content type with no added properties, registered by ContentType.
 */
using EPiServer.Core;
using EPiServer.DataAnnotations;

namespace EPiServer.Commerce.TestTools.ContentData
{
    [ContentType]
    public class MediaContent : MediaData
    {
    }
}
