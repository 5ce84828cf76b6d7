using UnityEngine;

public class Fader : MonoBehaviour {
    public Texture2D fadeOutTexture; // текстура экрана, которая будет затемнятся
    public float fadeSpeed = 0.8f; // скорость затемнения

    private int drawDepth = -1000; // порядок, в котором текстура будет отображатся
    private float alpha = 1.0f; // прозрачность исходной текстуры
    private int fadeDir = -1; // направление затемнения (-1 чтобы стать светлее или +1 чтобы затемнить)
//white 0, black 1

    void OnGUI()
	{
        // если функция вызвана скорость затемнения не
        // зависит от количества кадров в секунду
        alpha += fadeDir * fadeSpeed * Time.deltaTime;

        // ограничивает альфу в диапазоне от 0 до 1 (вдруг прозрачность выйдет за рамки?)
        alpha = Mathf.Clamp01(alpha);

        // присвоение цвета, загрузка новой 
		//прозрачности и загрузка новой
        // текстуры
      	GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b,alpha);
        // The large negative depth draws the fade texture on top of other OnGUI layers.
        GUI.depth = drawDepth;
        GUI.DrawTexture(new Rect(0, 0,Screen.width, Screen.height),
        				fadeOutTexture);


	}

	// очень важно, что любая вызываемая из другого скрипта функция
	// затемнения экрана возвращает значение, которое определяется скоростью 
	// затемнения. Таким образом можно задать временной промежуток
	// чтобы успела выполнится анимация
	public float BeginFade(int direction)
	{
        // направление дейсвтия (fadeOut всегда 1, а fadeIn -1)
        fadeDir = direction;

    // The returned speed lets a caller wait long enough for the fade to finish.
    return (fadeSpeed);
	}

}
