using UnityEngine;

/// <summary>
/// The main menu's quit panel: ExitScript shows it, its yes button quits the application and its
/// no button hides it again.
/// </summary>
public class QuitMenu : MonoBehaviour
{
    public void ShowMenu()
    {
        gameObject.SetActive(true);
    }

    public void Yes()
    {
        Application.Quit();
    }

    public void No()
    {
        gameObject.SetActive(false);
    }
}
