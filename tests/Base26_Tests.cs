/*
 * Checks that Base26 reads letter strings, adds, subtracts and compares signed values, and that
 * Random yields only letters.
 */
using Base26Calculations;
using Xunit;

namespace AddressView
{
    public class Base26_Tests
    {
        [Fact]
        public void Reads_adds_subtracts_and_compares()
        {
            // Surrounding spaces and the leading 0 characters are dropped, and lower-case letters
            // come out upper case.
            Assert.Equal("BCD", new Base26(" 00bcd ").ToString());
            Assert.Equal("NULL", new Base26(null).ToString());
            // A is the zero digit: Z is 25 and B is 1, so the sum 26 carries into "BA".
            Assert.Equal("BA", (new Base26("Z") + new Base26("B")).ToString());
            Assert.Equal("-B", (new Base26("A") - new Base26("B")).ToString());
            Assert.Equal("-D", (new Base26("-B") + new Base26("-C")).ToString());
            Assert.Equal("C", (new Base26("-B") + new Base26("D")).ToString());
            Assert.Equal("Z", (new Base26("BA") - new Base26("B")).ToString());
            Assert.Equal("-Z", (string)(new Base26("B") - new Base26("BA")));
            // Equal values subtract to zero, written as "A" with no sign.
            Assert.Equal("A", (new Base26("-D") - new Base26("-D")).ToString());
            Assert.True(new Base26("-D") > new Base26("-F"));
            Assert.True(new Base26("-F") < new Base26("-D"));
            Assert.True(new Base26("-B") < new Base26("B"));
            Assert.True(new Base26("BA") > new Base26("Z"));
            Assert.True(new Base26("abc") == new Base26("ABC"));
            Assert.True(new Base26("B") != new Base26("-B"));
        }

        [Fact]
        public void Random_gives_letters_only()
        {
            Base26 value = new Base26();
            value.Random(8);
            // Random(8) is expected to give one to eight letters.
            Assert.Matches("^[A-Z]{1,8}$", value.ToString());
        }
    }
}
