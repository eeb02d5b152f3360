// The host's scene list: the scenes of the build, in build order, each with its builder.
using System;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Player
    {
        /// <summary>
        /// The call order is the build order, so moving a line changes which scene a numeric index
        /// opens; the host opens index 0 at start unless --offline-table is given.
        /// </summary>
        public static void RegisterScenes()
        {
            Register("PreLoading", Scenes.PreLoadingScene.Build);
            Register("Loading", Scenes.LoadingScene.Build);
            Register("Login", Scenes.LoginScene.Build);
            Register("Table", Scenes.TableScene.Build);
            // These names must match, spaces included, the ones the city loader picks from the
            // player's city.
            Register("NY001", Scenes.CityScenes.NewYork);
            Register("Miam001", Scenes.CityScenes.Miami);
            Register("Los Angeles", Scenes.CityScenes.LosAngeles);
            Register("Princeton", Scenes.CityScenes.Princeton);
            Register("San Jose", Scenes.CityScenes.SanJose);
            Register("Banana Cabana", Scenes.VenueScenes.BananaCabana);
            Register("Casino_NY_the_eight", Scenes.VenueScenes.The8);
            Register("Casino_NY_winwinwin", Scenes.VenueScenes.WinWin);
            Register("Casino_the_eight_princeton", Scenes.VenueScenes.The8Princeton);
            Register("Casino_Dice_Palace", Scenes.VenueScenes.DicePalace);
            Register("Bar_001", Scenes.VenueScenes.Legacy);
            Register("Bar_002", Scenes.VenueScenes.Mustang);
            Register("Bar_003", Scenes.VenueScenes.Montgomery);
            Register("Apartment_001", Scenes.VenueScenes.Apartment);
            Register("Shop_shaigeri_market", Scenes.VenueScenes.Shop);
            Register("Club Lobby 001", Scenes.ClubHouseScene.Build);
            // The party-night scene is built by TournamentScene's cutscene builder, not by
            // ClubHouseScene.
            Register("Club house 002 - party night", Scenes.TournamentScene.Cutscene);
            Register("Train station 01 - victoria jackson", Scenes.VenueScenes.TrainStation);
            Register("Airport_001", Scenes.VenueScenes.Airport);
            Register("Daily Bonus", Scenes.VenueScenes.DailyBonus);
            Register("Game", Scenes.GameScene.Build);
            Register("Tournament", Scenes.TournamentScene.Build);
        }

        /// <summary>
        /// Hands each name and builder straight to SceneManager, which keeps the builder to make
        /// the scene's objects when that scene is loaded.
        /// </summary>
        static void Register(string name, Action builder)
        {
            SceneManager.RegisterScene(name, builder);
        }
    }
}
