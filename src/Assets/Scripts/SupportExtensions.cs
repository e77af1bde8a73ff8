// SupportExtensions: the SupportMethods helpers that the menus call as extension methods.
using TMPro;

public static class SupportExtensions
{
    public static void SetTextAlpha(this TextMeshPro text, float newAlpha)
    {
        SupportMethods.SetTextAlpha(text, newAlpha);
    }

    public static string TurnToAsterisk(this string inputText)
    {
        return SupportMethods.TurnToAsterisk(inputText);
    }
}
