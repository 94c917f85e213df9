/*
 * Static helpers for combining paths, deleting files and folders, parsing enums, formatting
 * display text, checking for ASCII and the CPU vendor, and quoting CSV-style fields. The members
 * are independent of one another and share no state.
 */
using System;
using System.IO;
using System.Security;

namespace Talrarel.Globals
{
    public static class CommonUtilities
    {
        /// <summary>
        /// Applies Path.Combine to each extra segment from left to right, so ("a", "b", "c") yields
        /// a\b\c on Windows. As with Path.Combine, a rooted later segment discards what came before
        /// it.
        /// </summary>
        public static string PathCombine(string path1, string path2, params string[] pathRest)
        {
            string tempPath = Path.Combine(path1, path2);
            for (int i = 0; i < pathRest.Length; i++)
            {
                tempPath = Path.Combine(tempPath, pathRest[i]);
            }
            return tempPath;
        }

        /// <summary>
        /// Creates the parent folder of filePath, including any missing ancestors, only when that
        /// folder does not exist yet.
        /// </summary>
        public static void CreateFolderForFileIfNeeded(string filePath)
        {
            string folderPath = Path.GetDirectoryName(filePath);
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
        }

        /// <summary>
        /// IsDefined matches names exactly and is case-sensitive, so the case-insensitive Parse
        /// only runs on an exact member name. For example, "red" fails when the member is named
        /// Red.
        /// </summary>
        public static bool EnumTryParse<T>(string strType, out T result)
        {
            if (Enum.IsDefined(typeof (T), strType))
            {
                result = (T)Enum.Parse(typeof (T), strType, true);
                return true;
            }

            result = default(T);
            return false;
        }

        /// <summary>
        /// Adds a space after a lowercase letter that is followed by an uppercase one, and before
        /// an uppercase letter that starts a lowercase run. "MaximumDepthSample" becomes "Maximum
        /// Depth Sample" and "ABCValue" becomes "ABC Value". Digits and other non-letters count as
        /// uppercase because they equal their uppercase form.
        /// </summary>
        public static string ConvertPascalCaseToStringWithSpaces(string text)
        {
            string result = "";

            for (int i = 0; i < text.Length; i++)
            {
                char ch = text[i];
                bool isUpper = (ch == Char.ToUpperInvariant(ch));
                bool isNextUpper = false;
                if (i + 1 < text.Length)
                {
                    char chNext = text[i + 1];
                    isNextUpper = (chNext == Char.ToUpperInvariant(chNext));
                }

                if (i > 0 && i + 1 < text.Length && isUpper && !isNextUpper && !result.EndsWith(" "))
                {
                    result += ' ';
                }
                result += ch;
                if (!isUpper && isNextUpper)
                {
                    result += ' ';
                }
            }

            // Lowercases the word And only where it stands between spaces, as in "Temperature And
            // Salinity".
            result = result.Replace(" And ", " and ");

            return result;
        }

        /// <summary>
        /// Also returns true when the file does not exist. Only IOException is turned into false;
        /// other exceptions, such as UnauthorizedAccessException, propagate.
        /// </summary>
        public static bool TryDeleteFile(string filePath)
        {
            try
            {
                if (File.Exists(filePath))
                {
                    File.Delete(filePath);
                }

                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder and everything in it. A missing folder counts as success, and only
        /// IOException yields false.
        /// </summary>
        public static bool TryDeleteFolder(string folderPath)
        {
            try
            {
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }

                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// An unset PROCESSOR_IDENTIFIER variable or a denied read both give false.
        /// </summary>
        public static bool IsIntelCpu()
        {
            try
            {
                string processorIdentifier = Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER");
                return (!String.IsNullOrEmpty(processorIdentifier) && processorIdentifier.Contains("Intel"));
            }
            catch (SecurityException)
            {
                return false;
            }
        }

        /// <summary>
        /// True when no character is above 127, so an empty string counts as encodable.
        /// </summary>
        public static bool CanEncodeToAscii(string text)
        {
            foreach (char ch in text)
            {
                if (ch > 127)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Wraps the value in quotes and doubles any embedded quotes, but only when it contains a
        /// comma or a quote: a,"b becomes "a,""b". A null input gives an empty string.
        /// </summary>
        public static string Quote(string input)
        {
            if (input == null)
            {
                return "";
            }

            if (input.Contains(",") || input.Contains("\""))
            {
                return '"' + input.Replace("\"", "\"\"") + '"';
            }

            return input;
        }
    }
}
