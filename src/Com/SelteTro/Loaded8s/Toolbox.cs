/*
 * Holds one static slot per game-wide service, which services fill as they start; SceneController,
 * for one, registers itself in Awake. Any code can then reach a service through Toolbox. Reset
 * asks the game service to reset and then empties every slot, so new instances can register again.
 * Each WaitFor method starts a coroutine on CoroutineHolder.holder that passes VCo.WaitForFlag a
 * predicate telling whether its slot is still empty, and the callback runs as WaitForFlag decides.
 */
using System;
using UnityEngine;

namespace Com.SelteTro.Loaded8s
{
    public static class Toolbox
    {
        /// <summary>
        /// Each slot is null until a service registers and again after Reset. Code that may run
        /// before then should use the WaitFor methods.
        /// </summary>
        public static IGameController game;
        public static INetworkController network;
        public static IMessageController message;
        public static IGlobalStore store;
        public static ISceneController scene;
        public static ILocation location;
        public static ISettingsController settings;
        public static ITournamentController tournament;
        public static ILoadingController loading;
        public static IGlobalUI globalUI;
        public static IAchievementsController achievements;

        /// <summary>
        /// game must be set, because ResetGame is called on it before any slot is cleared.
        /// </summary>
        public static void Reset()
        {
            game.ResetGame();
            
            game = null;
            network = null;
            message = null;
            store = null;
            scene = null;
            location = null;
            settings = null;
            tournament = null;
            loading = null;
            globalUI = null;
            achievements = null;
        }

        #region Wait For

        /// <summary>
        /// Each predicate returns true while its slot is null. They are cached in static fields, so
        /// every wait reuses the same delegate.
        /// </summary>
        private static VCo.GetFlagState GetGameFlagState = () => 
        {
            return game == null;
        };
        /// <summary>
        /// The coroutine runs on CoroutineHolder.holder rather than on the caller. The holder must
        /// exist, and the wait is not tied to the caller's object.
        /// </summary>
        public static void WaitForGame( Action callback)
        {
            CoroutineHolder.holder.StartCoroutine(
                VCo.WaitForFlag(GetGameFlagState, callback )
            );
        }

        private static VCo.GetFlagState GetNetworkState = () => {
            return network == null;
        };
        public static void WaitForNetwork( Action callback )
        {
            CoroutineHolder.holder.StartCoroutine(
                VCo.WaitForFlag(GetNetworkState, callback )
            );
        }

        private static VCo.GetFlagState GetMessageFlagState = () => {
            return message == null;
        };
        /// <summary>
        /// Same wait as the others, applied to the message slot.
        /// </summary>
        public static void WaitFofMessage( Action callback)
        {
            CoroutineHolder.holder.StartCoroutine(
                VCo.WaitForFlag( GetMessageFlagState, callback )
            );
        }

        private static VCo.GetFlagState GetStoreFlagState = () =>{
            return store == null;
        };
        public static void WaitForStore( Action callback)
        {
            CoroutineHolder.holder.StartCoroutine(
                VCo.WaitForFlag(GetStoreFlagState, callback)
            );
        }

        private static VCo.GetFlagState GetSceneFlagState = () => {
            return scene == null;
        };
        public static void WaitForScene( Action callback )
        {
            CoroutineHolder.holder.StartCoroutine(
                VCo.WaitForFlag(GetSceneFlagState, callback )
            );
        }

        private static VCo.GetFlagState GetLocationFlagState = () => {
            return location == null;
        };
        public static void WaitForLocation( Action callback )
        {
            CoroutineHolder.holder.StartCoroutine(
                VCo.WaitForFlag(GetLocationFlagState, callback )
            );
        }

        private static VCo.GetFlagState GetSettingsFlagState = () => {
            return settings == null;
        };
        public static void WaitForSettings( Action callback )
        {
            CoroutineHolder.holder.StartCoroutine(
                VCo.WaitForFlag(GetSettingsFlagState, callback )
            );
        }

        private static VCo.GetFlagState GetTournamentFlagState = () => {
            return tournament == null;
        };
        public static void WaitForTournament( Action callback )
        {
            CoroutineHolder.holder.StartCoroutine(
                VCo.WaitForFlag(GetTournamentFlagState, callback )
            );
        }

        private static VCo.GetFlagState GetLoadingFlagState = () => {
            return loading == null;
        };
        public static void WaitForLoading( Action callback )
        {
            CoroutineHolder.holder.StartCoroutine(
                VCo.WaitForFlag(GetLoadingFlagState, callback )
            );
        }

        private static VCo.GetFlagState GetGlobalUIState = () => {
            return globalUI == null;
        };
        public static void WaitForGlobalUI( Action callback )
        {
            CoroutineHolder.holder.StartCoroutine(
                VCo.WaitForFlag(GetGlobalUIState, callback )
            );
        }

        #endregion
    }
}
