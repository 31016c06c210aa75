/*
 * Appends a segment to a UriBuilder path with Path.Combine, which uses the platform separator and
 * keeps only the segment if it is rooted.
 */
using System;
using System.Net.Http.Headers;
using System.IO; 

namespace BelbeLor.Core.Extensions
{
    public static class UriBuilderExtensions
    {
        public static void AppendToPath(this UriBuilder builder, string pathToAdd)
        {
            var path = Path.Combine(builder.Path, pathToAdd);
            builder.Path = path;
        }
    }
}
