/*
 * Leaves the start menu. It loads sliderScene when C_manager_kandi's visitIntro is set, otherwise
 * game_1, then releases AudioController. It can also play one fixed sound.
 */
using UnityEngine;
using FenveFen;

using GoogleMobileAds.Api;
using UnityEngine.Events;

public class StartGameManager : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    public void LoadLvl()
    {
        if (C_manager_kandi.Inst.visitIntro)
        {
            SceneLoader.Instance.SwitchToScene(Scenes.sliderScene);
        }
        else
        {
            SceneLoader.Instance.SwitchToScene(Scenes.game_1);
        }

        AudioController.Release();
    }
    public void PeppaSound()
    {
        AudioController.PlaySound("hp-27");
    }
}
