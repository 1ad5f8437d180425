/// <summary>
/// A contents screen whose Start and Update do nothing.
/// </summary>
public class GUI_TownB_Plant : GUI_TownB_Contents
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
