/// <summary>
/// Value type holding a single string, TextToDisplay, for pop-up text.
/// </summary>
internal struct PopUpText
{
    public string TextToDisplay;
}
