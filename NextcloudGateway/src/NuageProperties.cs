/*
 * Reads the Nuage properties of a WebDAV PROPFIND multistatus and rewrites protected file entries
 * in place so they show their plain form. A response counts as protected when it carries a
 * space-id and its content-protected value is not a parsed false. ProtectionOf reports this for
 * the first response only. PresentInClear walks every response, skips unprotected ones and
 * collections, passes each href through Stored and, when a plain length parses, writes it over
 * getcontentlength and oc:size.
 */
using System.Globalization;
using System.Xml.Linq;
using static BrireBex.Nuage.NuageTools;

namespace SELSAVIA.NextcloudGateway;

/// <summary>The Nuage protection of a resource, as reported in a PROPFIND multistatus.</summary>
internal sealed record NuageProtection (string? SpaceId, string? Provider, long? PlainLength,
                                        bool      IsCollection);

/// <summary>
///     The Nuage properties of a PROPFIND multistatus: which resources are protected, and under which
///     plain length.
/// </summary>
internal static class NuageProperties {
    /// <summary>The protection of the first response's resource, or <c>null</c> for a resource out of protection.</summary>
    public static NuageProtection? ProtectionOf (XDocument multistatus) {
        // A missing root or a document with no response element gives null.
        XElement? response = multistatus.Root?.Element(Response);
        return response == null ? null : ProtectionOf(response);
    }

    /// <summary>Carry the plain length into the properties of each protected file.</summary>
    /// <returns><c>true</c> if at least one protected file was rewritten.</returns>
    public static bool PresentInClear (XDocument multistatus) {
        bool noted = false;
        if (multistatus.Root == null)
            return noted;
        foreach (XElement response in multistatus.Root.Elements(Response)) {
            NuageProtection? protection = ProtectionOf(response);
            if (protection == null || protection.IsCollection)
                continue;
            noted = true;
            XElement? href = response.Element(Href);
            if (href != null)
                href.Value = Stored(href.Value);
            // Without a parsable plain length, the reported lengths are left untouched.
            if (protection.PlainLength is { } length) {
                SetValues(response.Descendants(ContentLength), length);
                SetValues(response.Descendants(Size), length);
            }
        }
        return noted;
    }

    private static NuageProtection? ProtectionOf (XElement response) {
        string? spaceId = ValueOf(response, SpaceId);
        // A missing space-id, or content-protected explicitly false, means the resource is out of
        // protection.
        if (spaceId == null || IsInClear(response))
            return null;
        long? length = null;
        // NumberStyles.None rejects signs and whitespace, so "1024" parses but "-5" or " 1024"
        // leaves the length null.
        if (long.TryParse(ValueOf(response, PlainLength), NumberStyles.None,
                          CultureInfo.InvariantCulture, out long parsedLength))
            length = parsedLength;
        // IsCollection is true if a DAV collection element appears at any depth, such as inside
        // resourcetype.
        return new NuageProtection(spaceId, ValueOf(response, Protection), length,
                                   response.Descendants(Collection).Any());
    }

    /// <summary>
    /// Only a value bool.TryParse reads as false counts as clear; a missing or unreadable value
    /// keeps the resource protected.
    /// </summary>
    private static bool IsInClear (XElement response) =>
        bool.TryParse(ValueOf(response, ContentProtected), out bool contentProtected) && !contentProtected;

    /// <summary>
    /// Searches all descendants, so the property is found whichever propstat holds it; absent gives
    /// null.
    /// </summary>
    private static string? ValueOf (XElement response, XName property) =>
        response.Descendants(property).FirstOrDefault()?.Value;

    private static void SetValues (IEnumerable<XElement> elements, long value) {
        foreach (XElement element in elements)
            element.Value = value.ToString(CultureInfo.InvariantCulture);
    }

    private static readonly XNamespace Dav = "DAV:";
    private static readonly XNamespace Nuage = "http://nu4ge.org/ns";
    private static readonly XNamespace OwnCloud = "http://owncloud.org/ns";
    private static readonly XName Response = Dav + "response";
    private static readonly XName Href = Dav + "href";
    private static readonly XName ContentLength = Dav + "getcontentlength";
    private static readonly XName Collection = Dav + "collection";
    private static readonly XName Size = OwnCloud + "size";
    private static readonly XName Protection = Nuage + "protection";
    private static readonly XName SpaceId = Nuage + "space-id";
    private static readonly XName PlainLength = Nuage + "plain-length";
    private static readonly XName ContentProtected = Nuage + "content-protected";
}
