/*
 * Builds a phone number mask as digits are typed, rewriting text and pos itself instead of leaving
 * insertion to the caller. Non-digits are rejected. For a digit, the current text length picks one
 * case, which appends the digit together with any separators due at that point and puts the caret
 * at the end of the new text. Typing 5678901234 into an empty field grows the text as "(5", "(56",
 * "(567) ", "(567) 8" and so on until "(567) 890-1234".
 */
using UnityEngine;

namespace TMPro
{
    [System.Serializable]
    public class TMP_PhoneNumberValidator : TMP_InputValidator
    {
        /// <summary>
        /// Both text and pos are passed by ref, so the string and caret set here replace the
        /// caller's values; the digit is still returned after it has been appended.
        /// </summary>
        public override char Validate(ref string text, ref int pos, char ch)
        {
            // Deal with Validation
            Debug.Log("Trying to validate...");

            // Reject anything that is not a digit.
            if ((ch < '0' || ch > '9'))
            {
                // A rejected character leaves text and pos exactly as they were.
                return (char)0;
            }

            // Get current character count.
            int inputLength = text.Length;

            // Check for accepted characters.
            for (int i = 0; i < inputLength + 1; i++)
            {
                // Only the iteration where i equals the old length appends anything; earlier
                // iterations just overwrite pos, so the last case reached sets the final caret.
                switch (i)
                {
                    case 0: // If First character
                        if (i == inputLength)
                            text = "(" + ch;
                        pos = 2;
                        break;
                    case 1: // If Second character.
                        if (i == inputLength)
                            text += ch;
                        pos = 2;
                        break;
                    case 2: // If Third Character
                        if (i == inputLength)
                            text += ch;
                        pos = 3;
                        break;
                    case 3: // If Forth Character
                        if (i == inputLength)
                            text += ch + ") ";
                        pos = 6;
                        break;
                    case 4: // If Fifth Character
                        // Cases 4, 5 and 9 fill in separators missing from a shorter text, e.g.
                        // "(567" plus 8 becomes "(567) 8" with pos 7.
                        if (i == inputLength)
                            text += ") " + ch;
                        pos = 7;
                        break;
                    case 5: // If Sixth Charater
                        if (i == inputLength)
                            text += " " + ch;
                        pos = 7;
                        break;
                    case 6: // If Seventh Character
                        if (i == inputLength)
                            text += ch;
                        pos = 7;
                        break;
                    case 7: // If Eight Character
                        if (i == inputLength)
                            text += ch;
                        pos = 8;
                        break;
                    case 8: // If Ninth Character
                        if (i == inputLength)
                            text += ch + "-";
                        pos = 10;
                        break;
                    case 9: // If Tenth Character
                        if (i == inputLength)
                            text += "-" + ch;
                        pos = 11;
                        break;
                    case 10: // If Eleventh Character
                        if (i == inputLength)
                            text += ch;
                        pos = 11;
                        break;
                    case 11: // If Twelth Character
                        if (i == inputLength)
                            text += ch;
                        pos = 12;
                        break;
                    case 12: // If Thirteenth Character
                        if (i == inputLength)
                            text += ch;
                        pos = 13;
                        break;
                    // From length 14 on nothing is appended and pos stays at 14, yet the digit is
                    // still returned.
                    case 13: // If Fourteenth Character
                        if (i == inputLength)
                            text += ch;
                        pos = 14;
                        break;
                }

            }

            return ch; // Return the character entered...
        }
    }
}
