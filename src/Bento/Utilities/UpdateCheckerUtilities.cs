/*
 * Compares dotted four-part version strings and fetches a version text from a fixed download
 * address. GetLatestVersion returns the whole remote text, or null if anything throws.
 * IsFirstVersionNewer parses both strings through TryPraseVersionNumberString and returns false
 * whenever either fails to parse.
 */
using PropertyChanged;
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using Autodesk.Revit.UI;
using RalveZo.Bento;

namespace RalveZo.Bento.Utilities
{
    public static class UpdateCheckerUtilities
    {
        public static bool IsFirstVersionNewer(string firstVersionNumberString, string secondVersionNumberString)
        {
            bool firstVersionParseSuccess = TryPraseVersionNumberString(firstVersionNumberString, out var firstVersion);
            bool secondVersionPraseSuccess = TryPraseVersionNumberString(secondVersionNumberString, out var secondVersion);

            if(!firstVersionParseSuccess || !secondVersionPraseSuccess)
            {
                return false;
            }

            // Indexes 0 to 3 are always present because parsing only succeeds with exactly four
            // parts.
            for (int i = 0; i < 4; i++)
            {
                if (firstVersion[i] > secondVersion[i])
                {
                    return true;
                }
                else if (firstVersion[i] < secondVersion[i])
                {
                    return false;
                }
            }

            return false;
        }

        /// <summary>
        /// Succeeds only for exactly four dot-separated parts that each pass int.TryParse. "1.2.3"
        /// and "1.a.3.4" both give false and a null list. A null string throws on Split, which the
        /// catch turns into false.
        /// </summary>
        private static bool TryPraseVersionNumberString(string versionNumberString, out List<int> parsedVersionNumber)
        {
            try
            {
                var versionParts = versionNumberString.Split('.');
                if(versionParts.Length != 4)
                {
                    parsedVersionNumber = null;
                    return false;
                }

                List< int > nums = new List<int>();

                foreach (var item in versionParts)
                {
                    if(int.TryParse(item, out int partNumber))
                    {
                        nums.Add(partNumber);
                    }
                    else
                    {
                        parsedVersionNumber = null;
                        return false;
                    }
                }

                parsedVersionNumber = nums;
                return true;
            }
            catch (Exception)
            {
                Debug.WriteLine("Failed to parse version number string " + versionNumberString);
                parsedVersionNumber = null;
                return false;
            }
        }

        public static string GetLatestVersion()
        {
            try
            {
                // Network or read failures surface as null instead of an exception.
                return GetStringFromURLTextNote(@"https://downloads.example/bento/releases/version.txt");
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the full response body as one string, or an empty string if OpenRead yields no
        /// stream. The using declarations dispose the reader, then the stream, then the client when
        /// the method returns.
        /// </summary>
        static private string GetStringFromURLTextNote(string url)
        {
            using var client = new WebClient();
            
            using var textStream = client.OpenRead(url);

            if(textStream == null)
            {
                return "";
            }

            using StreamReader reader = new StreamReader(textStream);

            if (reader == StreamReader.Null)
            {
                return "";
            }

            return reader.ReadToEnd();
        }
    }
}
