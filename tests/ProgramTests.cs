using Xunit;

namespace irdbTest.Tests
{
    public class ProgramTests
    {
        static readonly string[] tables = { "customers", "orders", "queries" };

        [Fact]
        public void firstArgumentPicksTheSubprogram()
        {
            var list = Run.program();
            Assert.Equal(0, list.code);
            Assert.Contains("Decompile - Decompile a db", list.output);
            // An unknown subprogram name still exits with 0; only its message tells it apart from
            // the listing.
            var unknown = Run.program("Foo");
            Assert.Equal(0, unknown.code);
            Assert.Contains("Could not find subprogram Foo", unknown.output);
        }

        [Fact]
        public void decompileFindsEveryTableTheSame()
        {
            var run = Run.program("Decompile", Run.Sample);
            Assert.Equal(0, run.code);
            foreach (var t in tables)
                Assert.Contains(t + " is the Same\n", run.output);
            Assert.Contains("Decompiling: ", run.output);
            Assert.Contains("Compiling: ", run.output);
        }

        [Fact]
        public void decompileRejectsAMissingArgumentOrFile()
        {
            var usage = Run.program("Decompile");
            Assert.Equal(254, usage.code);
            Assert.Contains("This subprogram takes one parameter.", usage.output);
            var missing = Run.program("Decompile", "no such file.irdb");
            Assert.Equal(254, missing.code);
            Assert.Contains("unable to open database file", missing.output);
            // The failed open must leave no file behind.
            Assert.False(System.IO.File.Exists("no such file.irdb"));
        }

        [Theory]
        [InlineData("0.5")]
        [InlineData("0")]
        [InlineData("1")]
        public void appendFindsEveryTableTheSame(string ratio)
        {
            var run = Run.program("Append", Run.Sample, ratio);
            Assert.Equal(0, run.code);
            foreach (var t in tables)
            {
                Assert.Contains(t + " is the Same. T1", run.output);
                Assert.Contains(t + " is the Same. T2", run.output);
            }
        }

        [Fact]
        public void appendRejectsABadRatio()
        {
            var word = Run.program("Append", Run.Sample, "x");
            Assert.Equal(254, word.code);
            Assert.Contains("Could not parse x as a ratio", word.output);
            // 2 parses as a number but lies outside 0 to 1, so it gets the range message rather
            // than the parse one.
            var big = Run.program("Append", Run.Sample, "2");
            Assert.Equal(254, big.code);
            Assert.Contains("Ratio needs to be between 0 and 1", big.output);
        }
    }
}
