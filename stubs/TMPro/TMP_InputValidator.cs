// Stand-in for TextMeshPro's base class of custom input validators: the input field calls
// Validate for each typed character, and a returned char 0 rejects it.
namespace TMPro
{
    public abstract class TMP_InputValidator
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }
}
