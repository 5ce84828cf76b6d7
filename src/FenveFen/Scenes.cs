/*
 * Names the scenes as enum values, so SceneLoader can be asked to switch by value, as
 * StartGameManager does with sliderScene and game_1.
 */
namespace FenveFen
{
    public enum Scenes
    {
        InitScene,
        OBTAVEL_Splash,
        Push,
        MainMenu,
        NewAdsDemo,
        RateMeScene,
        game_1,
        sliderScene,
        Torg_mat_1,
        Torg_mat_2,
        Torg_mat_3,
        Torg_mat_4,
        Torg_mat_5,
        Torg_mat_6,
        Torg_mat_7,
        Torg_mat_8,
        Torg_mat_9,
        Torg_mat_10,
        Torg_mat_11,
        Torg_mat_12,
        Torg_mat_13,
        Torg_mat_14,
        Torg_mat_15
    }
}
