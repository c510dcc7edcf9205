/*
 * Helpers shared by the external API: the header names that carry the sender and recipient IDs,
 * reading those headers off a request, printing them to the console, and building a localhost base
 * address from a port.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Collections.Generic;
using Brimerel.ICSCommon.Model.Tng;

namespace Brimerel.Agent.Service.ExtApi
{
    public static class Common
    {
        public const string FromIDHeader = "fromId";
        public const string ToIDHeader = "toId";

        public static string GetBaseAddress(int portNo)
        {
            return "http://localhost:" + portNo + "/";
        }

        public static void GetHeaders(HttpRequestMessage request, out string fromID, out string toID)
        {
            // Both outputs default to empty strings, so a missing header yields "" rather than
            // null.
            fromID = toID = string.Empty;
            if (request.Headers.TryGetValues(FromIDHeader, out IEnumerable<string> fromIDVals))
            {
                foreach (var header in fromIDVals)
                {
                    // Only the first value is kept when a header repeats; two fromId values a and
                    // b give a.
                    fromID = header;
                    break;
                }
            }

            if (request.Headers.TryGetValues(ToIDHeader, out IEnumerable<string> toIDVals))
            {
                foreach (var header in toIDVals)
                {
                    toID = header;
                    break;
                }
            }
        }

        public static void WriteHeaders(HttpRequestMessage request)
        {
            // Prints the header name, then each value on its own line; a missing header prints
            // only the name.
            Console.WriteLine(FromIDHeader);
            if (request.Headers.TryGetValues(FromIDHeader, out IEnumerable<string> fromIDVals))
            {
                foreach (var header in fromIDVals)
                {
                    Console.WriteLine(header);
                }
            }

            Console.WriteLine(ToIDHeader);
            if (request.Headers.TryGetValues(ToIDHeader, out IEnumerable<string> toIDVals))
            {
                foreach (var header in toIDVals)
                {
                    Console.WriteLine(header);
                }
            }
        }
    }
}
