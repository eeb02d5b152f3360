// Builds the club house ("Club Lobby 001"): the venue with its way back to the city, the team
// canvas that TeamLocation drives (the team chooser's carousel, the details with the top-members
// and league tabs), the tournament's timer and door, and the crowd of the lobby.
// Typed input: the carousel's tiles take their team's name (`drag Eagles Sharks` brings the Eagles
// to the middle), league rows are "League NAME"; "Join Team Button", "Close Teams Button",
// "Top Members Tab", "League Tab", "Choose Team Button", "Teams Button", "Tournament Timer".
using System.Collections.Generic;
using System.Reflection;
using Com.SelteTro.Loaded8s;
using Com.SelteTro.Loaded8s.Characters;
using Com.SelteTro.Loaded8s.Teams;
using Com.SelteTro.Loaded8s.Tournament;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example.Scenes
{
    public static class ClubHouseScene
    {
        public static void Build()
        {
            Transform canvas = VenueScenes.Venue("Club House");
            Image teamIcon = Example.Build.UI<Image>("Player Team Icon", canvas);
            Button teamsButton = Example.Build.Button("Teams Button", canvas, "Teams");
            BuildTournamentDoor(canvas);
            BuildCrowd();

            DisappearingUIElement teamCanvas = Example.Build.Panel("Team Canvas", canvas);
            Button close = Example.Build.Button("Close Teams Button", teamCanvas.transform, "Close");

            // The chooser: a carousel of the teams, the centred team's rank and the join button.
            DisappearingUIElement choose = Example.Build.Panel("Choose Team", teamCanvas.transform);
            RectTransform viewport = (RectTransform)Example.Build.UI("Team Carousel", choose.transform).transform;
            viewport.sizeDelta = new Vector2(600f, 150f);
            Button join = Example.Build.Button("Join Team Button", choose.transform, "Join");
            RectTransform content = (RectTransform)Example.Build.UI("Team Selector", viewport).transform;
            content.anchorMin = content.anchorMax = content.pivot = new Vector2(0f, 0.5f);
            // No width: the stand-in places by pivots alone (no anchors), and the selector centres a
            // tile by moving to half its own width less the tile's place.
            content.sizeDelta = new Vector2(0f, 150f);
            Example.Build.Add<ScrollRect>(content.gameObject, s => { s.content = content; s.vertical = false; });
            Example.Build.Add<HorizontalLayoutGroup>(content.gameObject);
            ScrollingSelector selector = Example.Build.Add<ScrollingSelector>(content.gameObject, s => {
                s.onSelectedChagned = new ScrollingSelector.ChangedEvent();
                s.joinButton = join;
            });
            NewTeamView tile = Example.Build.UI<NewTeamView>("Team Tile", choose.transform, v => {
                ((RectTransform)v.transform).sizeDelta = new Vector2(150f, 150f);
                v.icon = Example.Build.Add<Image>(v.gameObject);
            });
            Example.Build.Add<NamedAfterTeam>(tile.gameObject);
            tile.gameObject.SetActive(false);
            ChooseTeamView chooseView = Example.Build.Add<ChooseTeamView>(choose.gameObject, c => {
                c.parent = content;
                c.prototypeTeam = tile.gameObject;
                c.teamSelector = selector;
                c.rankText = Example.Build.Label("Team Rank Text", choose.transform);
            });
            join.onClick.AddPersistentListener(chooseView.JoinTeamButtonClicked);

            // The details: the player's team, its top members and the league table.
            DisappearingUIElement details = Example.Build.Panel("Team Details", teamCanvas.transform);
            NewTeamDetailedView detailed = Example.Build.UI<NewTeamDetailedView>("Team Detailed View", details.transform, d => {
                d.teamIcon = Example.Build.UI<Image>("Detailed Team Icon", d.transform);
                d.teamRank = Example.Build.Label("Detailed Team Rank", d.transform);
                d.teamPoints = Example.Build.Label("Detailed Team Points", d.transform);
                d.LastAttribute = Example.Build.Label("Detailed Attribute", d.transform);
                d.LastAttributeVal = Example.Build.Label("Detailed Attribute Value", d.transform);
            });
            Button topTab = Example.Build.Button("Top Members Tab", details.transform, "Top members");
            Button leagueTab = Example.Build.Button("League Tab", details.transform, "League");
            Button chooseButton = Example.Build.Button("Choose Team Button", details.transform, "Change team");
            GameObject topPanel = Example.Build.UI("Top Members Panel", details.transform);
            GameObject leaguePanel = Example.Build.UI("League Panel", details.transform);
            NewTopItem topRow = Example.Build.UI<NewTopItem>("Member Row", topPanel.transform, r => {
                r.topIcon = Example.Build.UI<Image>("Member Icon", r.transform);
                r.index = Example.Build.Label("Member Index", r.transform);
                r.topName = Example.Build.Label("Member Name", r.transform);
                r.topXp = Example.Build.Label("Member Points", r.transform);
                r.background = Example.Build.Add<Image>(r.gameObject);
                r.medal = Example.Build.UI<Image>("Member Medal", r.transform);
            });
            topRow.gameObject.SetActive(false);
            NewTeamItem leagueRow = Example.Build.UI<NewTeamItem>("League Row", leaguePanel.transform, r => {
                r.teamName = Example.Build.Label("League Team Name", r.transform);
                r.teamExp = Example.Build.Label("League Team Points", r.transform);
                r.teamIcon = Example.Build.UI<Image>("League Team Icon", r.transform);
                r.teamIndex = Example.Build.Label("League Team Index", r.transform);
                r.background = Example.Build.Add<Image>(r.gameObject);
                r.medal = Example.Build.UI<Image>("League Medal", r.transform);
                r.greenBack = Example.Build.UI<Image>("League Selected", r.transform);
            });
            Example.Build.Add<LeagueRow>(leagueRow.gameObject);
            leagueRow.gameObject.SetActive(false);
            InformationView information = Example.Build.Add<InformationView>(details.gameObject, i => {
                i.prototypeLeague = leagueRow.gameObject;
                i.leagueParent = leaguePanel.transform;
                i.prototypeTop = topRow.gameObject;
                i.topParent = topPanel.transform;
                i.createdObjectes = new List<GameObject>();
                i.createdTeams = new List<GameObject>();
                i.detailsView = detailed;
            });

            var sprites = new List<Sprite>();
            foreach (string s in new[] { "Medal1", "Medal2", "Medal3", "yellow", "silver", "bronze", "green", "blue" })
                sprites.Add(new Sprite { name = s });
            LocalTeamController local = Example.Build.Add<LocalTeamController>(teamCanvas.gameObject, l => {
                l.teamDeatailesFader = details;
                l.chooseTeamFader = choose;
                l.topMembersPanel = topPanel;
                l.leaguePanel = leaguePanel;
                l.topMembersTab = Example.Build.UI<Image>("Top Members Highlight", topTab.transform);
                l.leagueTab = Example.Build.UI<Image>("League Highlight", leagueTab.transform);
                l.teamsSprites = sprites;
                typeof(LocalTeamController).GetField("teamCanvas", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(l, teamCanvas);
            });
            close.onClick.AddPersistentListener(local.CloseTeamCanvas);
            topTab.onClick.AddPersistentListener(local.TopTabClicked);
            leagueTab.onClick.AddPersistentListener(local.LeagueTabClicked);
            chooseButton.onClick.AddPersistentListener(local.ChooseTeamClicked);
            teamsButton.onClick.AddPersistentListener(local.TeamInfoClicked);

            // Active and faded out, so its controller wakes with the scene.
            teamCanvas.gameObject.SetActive(true);
            Example.Build.Add<TeamLocation>(Example.Build.Object("Team Location"), t => {
                t.teamIconToDisplay = teamIcon;
                t.chooseTeamItem = chooseView;
                t.informationView = information;
            });
        }

        /// <summary>The tournament's sign: the countdown, which is also the way in (or a refresh
        /// once the countdown has run out).</summary>
        static void BuildTournamentDoor(Transform canvas)
        {
            Button door = Example.Build.Button("Tournament Timer", canvas);
            TournamentTimer timer = Example.Build.Add<TournamentTimer>(door.gameObject, t => t.timerText = Example.Build.Label("Tournament Timer Text", door.transform));
            door.onClick.AddPersistentListener(timer.GotoTournament);
        }

        /// <summary>The lobby's crowd: two scenarios of characters, of which CrowdController keeps
        /// one, each character with its walk, stand and sit sequence.</summary>
        static void BuildCrowd()
        {
            GameObject crowd = Example.Build.Object("Crowd");
            GameObject bar = Example.Build.Object("Scenario Bar", crowd.transform);
            Guest("Guest 1", bar.transform, new Vector3(-2f, 0f, 0f),
                Block(Character.ActionType.Walk, Character.Animation.None, 0f, new Vector3(2f, 0f, 0f), new Vector3(-2f, 0f, 0f)),
                Block(Character.ActionType.Stand, Character.Animation.Socialize, 2f));
            Guest("Guest 2", bar.transform, new Vector3(0f, 0f, 2f),
                Block(Character.ActionType.Sit, Character.Animation.Play_Poker, 3f),
                Block(Character.ActionType.Stand, Character.Animation.Win_Game, 1f));
            GameObject pingPong = Example.Build.Object("Scenario Ping Pong", crowd.transform);
            Guest("Guest 3", pingPong.transform, new Vector3(1f, 0f, 0f),
                Block(Character.ActionType.Stand, Character.Animation.Play_Ping_Pong, 2f),
                Block(Character.ActionType.Walk, Character.Animation.None, 0f, new Vector3(1f, 0f, 3f), new Vector3(1f, 0f, 0f)));
            Guest("Guest 4", pingPong.transform, new Vector3(-1f, 0f, 0f),
                Block(Character.ActionType.Stand, Character.Animation.Play_Ping_Pong, 0f));
            Example.Build.Add<CrowdController>(crowd);
        }

        static void Guest(string name, Transform scenario, Vector3 position, params Character.SequenceBlock[] sequence)
        {
            GameObject guest = Example.Build.Object(name, scenario);
            guest.transform.position = position;
            Example.Build.Add<NavMeshAgent>(guest);
            Example.Build.Add<Animator>(Example.Build.Object("Graphic", guest.transform));
            Example.Build.Add<Character>(guest, c => {
                c.sequence = new List<Character.SequenceBlock>(sequence);
                c.recievePlayer = true;
            });
        }

        static Character.SequenceBlock Block(Character.ActionType action, Character.Animation animation, float time, params Vector3[] points)
        {
            return new Character.SequenceBlock { action = action, animation = animation, time = time, points = new List<Vector3>(points) };
        }

        /// <summary>A carousel tile takes the name of the team it shows, for typed input.</summary>
        public class NamedAfterTeam : MonoBehaviour
        {
            void LateUpdate()
            {
                TeamData.Team team = TeamLocation.Instance == null ? null : TeamLocation.Instance.GetTeamData(GetComponent<NewTeamView>().id);
                if (team != null) name = team.displayName;
            }
        }

        /// <summary>What the league row's button, wired in the scene, does: a click selects the
        /// row's team. Once filled, the row is named "League NAME".</summary>
        public class LeagueRow : MonoBehaviour, IPointerClickHandler
        {
            public void OnPointerClick(PointerEventData eventData)
            {
                LocalTeamController.Instance.TeamItemClicked(GetComponent<NewTeamItem>());
            }

            void LateUpdate()
            {
                string team = GetComponent<NewTeamItem>().teamName.text;
                if (!string.IsNullOrEmpty(team)) name = "League " + team;
            }
        }
    }
}
