/*
 * Pins down the helpers' behaviour with one example each. It covers splitting words while keeping
 * acronyms whole, PathCombine restarting at a rooted part, and case-sensitive enum parsing. It
 * also covers CSV quoting with doubled quotes and empty output for null, ASCII detection, and
 * deletes that report success for a path that does not exist.
 */
using System;
using System.IO;
using Talrarel.Globals;
using Xunit;

namespace Talrarel.Tests
{
    public class CommonUtilitiesTests
    {
        [Fact]
        public void KeepsTheRulesItsCommentsPromise()
        {
            Assert.Equal("Speed and Depth", CommonUtilities.ConvertPascalCaseToStringWithSpaces("SpeedAndDepth"));
            Assert.Equal("CTD Data", CommonUtilities.ConvertPascalCaseToStringWithSpaces("CTDData"));
            Assert.Equal("Processed CTD", CommonUtilities.ConvertPascalCaseToStringWithSpaces("ProcessedCTD"));

            string rooted = Path.GetTempPath();
            Assert.Equal(Path.Combine(rooted, "c"), CommonUtilities.PathCombine("a", "b", rooted, "c"));

            DayOfWeek day;
            Assert.True(CommonUtilities.EnumTryParse("Monday", out day) && day == DayOfWeek.Monday);
            Assert.False(CommonUtilities.EnumTryParse("monday", out day));

            Assert.Equal("\"a,\"\"b\"\"\"", CommonUtilities.Quote("a,\"b\""));
            Assert.Equal("", CommonUtilities.Quote(null));
            Assert.False(CommonUtilities.CanEncodeToAscii("a\u00e9"));

            // A fresh GUID name under the temp folder gives a path that cannot already exist.
            string missing = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Assert.True(CommonUtilities.TryDeleteFile(missing));
            Assert.True(CommonUtilities.TryDeleteFolder(missing));
        }
    }
}
