/*
 * Feeds single keystrokes to TextMeshPro's digit and phone-number input validators through
 * Validate, which returns the accepted character or 0 and may rewrite the text and caret it gets
 * by ref.
 */
using TMPro;
using Xunit;

public class ValidatorTests : SceneTest
{
    [Fact]
    public void DigitValidatorPassesDigitsAndRejectsOtherKeys()
    {
        var validator = new TMP_DigitValidator();
        string text = "";
        int pos = 0;
        // An accepted digit moves pos on by one; a rejected key returns 0 and leaves pos where it
        // was.
        Assert.Equal('7', validator.Validate(ref text, ref pos, '7'));
        Assert.Equal(1, pos);
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, 'x'));
        Assert.Equal(1, pos);
    }

    [Fact]
    public void PhoneNumberValidatorBuildsTheNumberAsDigitsArrive()
    {
        var validator = new TMP_PhoneNumberValidator();
        string text = "";
        int pos = 0;
        var positions = new System.Collections.Generic.List<int>();
        foreach (char ch in "1234567890")
        {
            Assert.Equal(ch, validator.Validate(ref text, ref pos, ch));
            positions.Add(pos);
        }
        Assert.Equal("(123) 456-7890", text);
        // The caret skips the formatting the validator inserts: after the third digit it jumps to
        // 6, past ") ", and after the sixth to 10, past "-".
        Assert.Equal(new[] { 2, 3, 6, 7, 8, 10, 11, 12, 13, 14 }, positions);
    }

    [Fact]
    public void PhoneNumberValidatorRejectsANonDigitAndKeepsTheText()
    {
        var validator = new TMP_PhoneNumberValidator();
        string text = "(12";
        int pos = 3;
        Assert.Equal((char)0, validator.Validate(ref text, ref pos, '-'));
        Assert.Equal("(12", text);
        Assert.Equal(3, pos);
    }
}
