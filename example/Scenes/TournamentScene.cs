// Builds the "Tournament" scene (TournamentUIController: the main page, "learn more" and the
// brackets board with its slots, quarters and trophy) and the cutscene that TournamentController
// sends the player to on the first visit (the Penthouse location, "Club house 002 - party night").
// Typed input: "Enter Tournament Button", "Learn More Button", "Learn More Back Button",
// "Close Tournament Button", "Tournament Main Button"; on the board "Top Left Quarter",
// "Bottom Left Quarter", "Top Right Quarter", "Bottom Right Quarter", "Trophy" zoom in and out;
// slots are "Slot ID" under their phase; "Skip Cutscene" ends the cutscene.
using System.Collections.Generic;
using Com.SelteTro.Loaded8s;
using Com.SelteTro.Loaded8s.Tournament;
using UnityEngine;
using UnityEngine.UI;

namespace Example.Scenes
{
    public static class TournamentScene
    {
        public static void Build()
        {
            CityScenes.Camera();
            Transform canvas = Example.Build.Canvas("Tournament Canvas").transform;

            DisappearingUIElement main = Example.Build.Panel("Tournament Main", canvas);
            Text name = Example.Build.Label("Tournament Name", main.transform);
            Button enter = Example.Build.Button("Enter Tournament Button", main.transform, "Brackets");
            Button learnMoreButton = Example.Build.Button("Learn More Button", main.transform, "Learn more");

            DisappearingUIElement learnMore = Example.Build.Panel("Learn More", canvas);
            Example.Build.Label("Learn More Text", learnMore.transform, "Teams score points in each phase; the best team of each match goes on.");
            Button learnMoreBack = Example.Build.Button("Learn More Back Button", learnMore.transform, "Back");

            DisappearingUIElement brackets = Example.Build.Panel("Brackets", canvas);
            DisappearingUIElement header = Example.Build.Panel("Brackets Header", brackets.transform, true);
            Text name2 = Example.Build.Label("Brackets Tournament Name", header.transform);
            GameObject front = Example.Build.UI("Front Buttons", brackets.transform);
            Button close = Example.Build.Button("Close Tournament Button", front.transform, "Close");
            Button toMain = Example.Build.Button("Tournament Main Button", front.transform, "Back");
            ScalingUIElement board = Example.Build.UI<ScalingUIElement>("Brackets Board", brackets.transform);
            ((RectTransform)board.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            BuildSlots(board.transform);

            var teams = new List<TeamsInTournament.TeamUI>();
            for (int id = 1; id <= 8; id++)
                teams.Add(new TeamsInTournament.TeamUI { id = id, beginIcon = new Sprite { name = "team" + id }, winIcon = new Sprite { name = "team" + id + " win" } });
            TeamsInTournament tit = Example.Build.Add<TeamsInTournament>(board.gameObject, t => {
                t.teamsUI = teams;
                t.noTeamSprite = new Sprite { name = "no team" };
            });

            TournamentUIController ui = Example.Build.Add<TournamentUIController>(canvas.gameObject, u => {
                u.a = Quarter("Top Left Quarter", board.transform);
                u.b = Quarter("Bottom Left Quarter", board.transform);
                u.c = Quarter("Top Right Quarter", board.transform);
                u.d = Quarter("Bottom Right Quarter", board.transform);
                u.scaler = board;
                u.elementsToHide = new[] { header };
                u.main = main;
                u.brackets = brackets;
                u.learnMore = learnMore;
                u.tit = tit;
                u.frontButtons = front;
                u.tournamentNameText = name;
                u.tournamentNameText2 = name2;
                u.enterButton = enter;
            });
            Wire(ui.a, ui.TopLeftClicked);
            Wire(ui.b, ui.BottomLeftClicked);
            Wire(ui.c, ui.TopRightClicked);
            Wire(ui.d, ui.BottomRightClicked);
            Example.Build.Button("Trophy", board.transform).onClick.AddPersistentListener(ui.TrophyClicked);
            enter.onClick.AddPersistentListener(ui.OpenBrackets);
            learnMoreButton.onClick.AddPersistentListener(ui.OpenLearnMore);
            learnMoreBack.onClick.AddPersistentListener(ui.OpenMain);
            toMain.onClick.AddPersistentListener(ui.OpenMain);
            close.onClick.AddPersistentListener(ui.Close);
        }

        /// <summary>The tournament's first-visit cutscene, shown at the Penthouse: its skip button
        /// appears once the scene has loaded and goes on to the tournament.</summary>
        public static void Cutscene()
        {
            Transform canvas = VenueScenes.Venue("Penthouse");
            Example.Build.Label("Cutscene Text", canvas, "The teams gather for the tournament...");
            Button skip = Example.Build.Button("Skip Cutscene", canvas, "Continue");
            skip.gameObject.SetActive(false);
            CutScene cutscene = Example.Build.Add<CutScene>(canvas.gameObject, c => {
                c.framesToWait = 1;
                c.objectsToLoad = new[] { skip.gameObject };
                c.location = Location.Tournament;
            });
            skip.onClick.AddPersistentListener(cutscene.EndScene);
        }

        /// <summary>The bracket slots, each under an object named after its phase: 32 slots at
        /// phase 0 (the bracket indexes 0 to 31), then the winners of each pair up to the final.
        /// A slot of phase p pairs the slots id - 10^(p+1) and that + 2^(p-1) of phase p - 1, as
        /// TournamentController walks them.</summary>
        static void BuildSlots(Transform board)
        {
            int first = 0, count = 32;
            for (int phase = 0; count >= 1; phase++, count /= 2)
            {
                Transform column = Example.Build.UI(phase.ToString(), board).transform;
                int step = 1 << phase;
                for (int i = 0; i < count; i++)
                {
                    int id = first + i * step;
                    Example.Build.UI<TeamSlotView>("Slot " + id, column, s => {
                        s.bracketId = id;
                        s.icon = Example.Build.Add<Image>(s.gameObject);
                        s.scoreUI = Example.Build.Panel("Slot " + id + " Score", s.transform);
                        s.scoreText = Example.Build.Label("Slot " + id + " Points", s.scoreUI.transform);
                    });
                }
                first += (int)Mathf.Pow(10, phase + 2);
            }
        }

        static Pulsating Quarter(string name, Transform board)
        {
            Button quarter = Example.Build.Button(name, board);
            Pulsating pulse = Example.Build.Add<Pulsating>(quarter.gameObject);
            pulse.enabled = false;
            return pulse;
        }

        static void Wire(Pulsating quarter, UnityEngine.Events.UnityAction clicked)
        {
            quarter.GetComponent<Button>().onClick.AddPersistentListener(clicked);
        }
    }
}
