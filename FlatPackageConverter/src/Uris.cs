using System;
using Microsoft.FSharp.Core;

[CompilationMapping(SourceConstructFlags.Module)]
public static class Uris
{
    /// <summary>A URI that ends in "/", so relative paths are joined under it.</summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public class SlashedUri
    {
        internal readonly Uri item;

        internal SlashedUri(Uri item)
        {
            this.item = item;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
        public Uri Item
        {
            get { return item; }
        }
    }

    public static SlashedUri ensureTrailingEndSlash(Uri uri)
    {
        return new SlashedUri(uri.ToString().EndsWith("/") ? uri : new Uri(uri + "/"));
    }

    /// <summary>The operator &lt;+^&gt;: svn://host/repo/ &lt;+^&gt; "pkg/branches/1.0" is svn://host/repo/pkg/branches/1.0.</summary>
    public static Uri op_LessPlusHatGreater(Uri baseUri, string relativePath)
    {
        return new Uri(baseUri, relativePath);
    }
}
