using UnityEngine;
using FenveFen;
using UnityEngine.SceneManagement;
   using UnityEngine.UI;

public class ExitScript : MonoBehaviour {
public QuitMenu q; // Меню Выхода
// выход из приложения
public void Exit()
{
	// The exit only opens the quit menu and leaves it to the menu to close the app.
	q.ShowMenu();
}

}
