// Builds the "Game" scene (Scenes.CardGameScene, also Location.GameTutorial): the card game
// controller with its GUI controller, the table prefab that the GUI controller instantiates (draw
// pile, the two hand piles, the five piles a side), the card prefab that Card.CreateCard loads
// from "Prefabs/CardPrefab", the GUI objects (back, flip and skip buttons, timers, waiting panel,
// players' profiles, end screen, rematch), the tutorial message, the glowy/focus controllers and
// the table client of the older protocol. The table lies in world units before an orthographic
// camera; cards are found by 2D ray hits on the piles' colliders. Objects the host drags between
// have one-word names: "PlayerHandPile", "PlayerPile0".."PlayerPile4" (0 is the hole hand),
// "OpponentPile0".."OpponentPile4", "DrawPile", "FlipArea" (a swipe down from it flips the hand
// card); a card is named by its card ("3H", "00" face down with no identity).
using System.Collections.Generic;
using System.Reflection;
using Com.SelteTro.Loaded8s;
using Com.SelteTro.Loaded8s.GameTable;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Card = Com.SelteTro.Loaded8s.Card;
using Pile = Com.SelteTro.Loaded8s.Pile;

namespace Example.Scenes
{
    /// <summary>
    /// Static builder for the game scene. Build is the only entry that creates objects; every other
    /// private method returns one part for Build to wire in. OpenFromHost only schedules a scene
    /// load and creates nothing here.
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// Thirteen rank characters and four suit characters. Every loop over them in this file
        /// runs rank-major, so the card objects, sprites and face-pool entries all get the same 52
        /// two-character names in the same order: "2H", "2C", "2D", "2S", "3H" and so on, ending
        /// "AS".
        /// </summary>
        const string Ranks = "234567890JQKA", Suits = "HCDS";

        /// <summary>
        /// Order matters here. The card prefab is registered before the table is built, then the
        /// camera and the card-game object are made, then the canvas whose GuiController needs the
        /// camera's shaker and the table. The controller is added after the GUI so it can reference
        /// it, and the tutorial objects come last.
        /// </summary>
        public static void Build()
        {
            // Must stay ahead of TablePrefab: DeckCard instantiates each of the draw pile's 53
            // cards from whatever is loaded at this same path.
            Resources.Register("Prefabs/CardPrefab", CardPrefab());
            // One Table object serves two roles: it is registered as a prefab here and also handed
            // to the GUI controller's private "tablePrefab" field below.
            Table tablePrefab = TablePrefab();
            Resources.Register("Prefabs/Table", tablePrefab.gameObject);

            // The camera sits at z -10 and looks toward the table at z 0. The card effects and
            // stacked cards use small negative z steps, which bring them nearer to this camera.
            GameObject cameraObject = Example.Build.Object("Main Camera");
            cameraObject.tag = "MainCamera";
            cameraObject.transform.position = new Vector3(0f, 0f, -10f);
            // An orthographic size of 5 shows 10 world units vertically. The piles' colliders span
            // y from -4.4 (hand pile at -3.4, height 2) to 4.6 (opponent hand at 3.6), so every
            // pile fits in the view.
            Example.Build.Add<Camera>(cameraObject, c => { c.orthographic = true; c.orthographicSize = 5f; });
            Example.Build.Add<BlurOptimized>(cameraObject);
            Example.Build.Add<BlurFader>(cameraObject);
            // The same shaker component is given to the GUI controller, so its shakes move the
            // whole camera.
            GameObjectShake cameraShaker = Example.Build.Add<GameObjectShake>(cameraObject);

            GameObject gameObject = Example.Build.Object("Card Game");
            // This audio source is later assigned to the controller's cardLand field. It lives on
            // the same object as the controller.
            AudioSource cardLand = Example.Build.Add<AudioSource>(gameObject);
            // The table client is a child of the card-game object, so it is created and destroyed
            // with it.
            Example.Build.Add<LocalNetworkController>(Example.Build.Object("Table Client", gameObject.transform));

            Canvas canvas = Example.Build.Canvas("Game Canvas");
            // Points the canvas at the orthographic camera built above.
            canvas.worldCamera = cameraObject.GetComponent<Camera>();
            Transform ui = canvas.transform;

            // The configure callback fills the GUI controller's fields, including private ones
            // through SetSerialized, which throws MissingFieldException if a named field is
            // absent.
            GuiController gui = Example.Build.Add<GuiController>(canvas.gameObject, g => {
                // There are 67 named sprites: 52 card fronts plus three for each of five back
                // colours (see CardSprites).
                g.cardsSprites = CardSprites();
                g.flipToBackSprite = new Sprite { name = "flip to back" };
                g.flipToFaceSprite = new Sprite { name = "flip to face" };
                g.handsAudioClip = new List<AudioClip>();
                // Values 1 through 10 each get one clip named after the PokerHandType member for
                // that value. The clip for value v therefore sits at list index v - 1, and value 0
                // has no clip.
                for (int i = 1; i <= 10; i++)
                    g.handsAudioClip.Add(new AudioClip { name = ((PokerHandType)i).ToString() });
                SetSerialized(g, "audioEffects", Example.Build.Add<AudioSource>(Example.Build.Object("Hand Sounds", ui)));
                SetSerialized(g, "cameraShaker", cameraShaker);
                SetSerialized(g, "tablePrefab", tablePrefab);
            });
            // Added after the GUI controller exists, so the private "guiController" field can
            // point at it.
            CardGameController game = Example.Build.Add<CardGameController>(gameObject, c => {
                SetSerialized(c, "guiController", gui);
                c.cardLand = cardLand;
            });

            // The hand announcer's animator and the background renderer are plain children of the
            // canvas.
            gui.textEffectLayer = Example.Build.Add<Animator>(Example.Build.UI("Hand Announcer", ui));
            gui.backgruond = Example.Build.Add<SpriteRenderer>(Example.Build.Object("Background", ui));

            Button back = Example.Build.Button("Back Button", ui, "Back");
            // Each button is bound at build time to one controller method: back to ExitCardGame,
            // flip to FlipCard, skip to SkipTutorial.
            back.onClick.AddPersistentListener(game.ExitCardGame);
            gui.backButton = back;
            Button flip = Example.Build.Button("Flip Button", ui, "Flip");
            flip.onClick.AddPersistentListener(game.FlipCard);
            // Flip and skip start hidden. The GUI controller receives their Image components
            // rather than their Buttons.
            flip.gameObject.SetActive(false);
            gui.flipButton = flip.GetComponent<Image>();
            Button skip = Example.Build.Button("Skip Button", ui, "Skip tutorial");
            skip.onClick.AddPersistentListener(game.SkipTutorial);
            skip.gameObject.SetActive(false);
            gui.skip = skip.GetComponent<Image>();

            // BuildTimer returns the timer on an object that is already inactive.
            gui.Timer = BuildTimer("Turn Timer", ui);
            // The waiting panel carries a single fixed label.
            gui.waiting = Example.Build.Panel("Waiting", ui);
            Example.Build.Label("Waiting Text", gui.waiting.transform, "Waiting for an opponent...");

            // Both profiles are children of one panel, whose GameObject the GUI controller keeps
            // as gamePlayers.
            DisappearingUIElement players = Example.Build.Panel("Game Players", ui);
            gui.gamePlayers = players.gameObject;
            gui.playerProfileController = BuildProfile("Player", players.transform);
            gui.opponentProfileController = BuildProfile("Opponent", players.transform);
            // enemyDisplayName and the opponent profile's displayName are the same Text object, so
            // a write through either shows in both.
            gui.enemyDisplayName = gui.opponentProfileController.displayName;

            gui.endGameScreen = BuildEndScreen(ui);
            // The rematch popup's original position is the zero vector. Its buttons and timer are
            // children of it.
            gui.rematchPopup = Example.Build.Add<SlidingUIElement>(Example.Build.UI("Rematch Popup", ui), s => s.origPos = new Vector2());
            Button rematch = Example.Build.Button("Rematch Button", gui.rematchPopup.transform, "Rematch");
            rematch.onClick.AddPersistentListener(game.AcceptRematch);
            // Rematch starts hidden while New match stays visible. Both are passed to the GUI as
            // Images through private fields.
            rematch.gameObject.SetActive(false);
            Button newMatch = Example.Build.Button("New Match Button", gui.rematchPopup.transform, "New match");
            newMatch.onClick.AddPersistentListener(game.NewMatch);
            SetSerialized(gui, "rematchButton", rematch.GetComponent<Image>());
            SetSerialized(gui, "newMatchButton", newMatch.GetComponent<Image>());
            // The rematch timer is built inactive like the turn timer, but as a child of the popup
            // rather than of the canvas.
            SetSerialized(gui, "rematchTimer", BuildTimer("Rematch Timer", gui.rematchPopup.transform));

            // The tutorial objects are built in every game scene, not only the tutorial one.
            BuildTutorial(ui);
        }

        /// <summary>The host's way into the scene, which no lobby of this build opens: once the
        /// services have shown the login, it signs in as a guest, then "practice" loads the scene
        /// with no room and no tutorial location (local practice), "tutorial" goes to
        /// Location.GameTutorial, and "match" creates a room with the table server's bot
        /// (NetworkController.CreateRoom) and loads the scene for the networked match.</summary>
        public static void OpenFromHost(string mode)
        {
            // Declared as null first so the lambda can name itself when it unsubscribes.
            UnityEngine.Events.UnityAction<UnityEngine.SceneManagement.Scene, UnityEngine.SceneManagement.LoadSceneMode> opener = null;
            // Runs on every scene load until the login scene appears.
            opener = (scene, loadMode) => {
                // Loads of any other scene leave the handler subscribed.
                if (scene.name != Com.SelteTro.Loaded8s.Scenes.LoginScene) return;
                // Unsubscribing before authenticating keeps a later load of the login scene from
                // signing in and opening the game a second time.
                UnityEngine.SceneManagement.SceneManager.sceneLoaded -= opener;
                // Signs in as a guest using the device identifier. The mode is read only inside
                // this callback.
                Toolbox.network.AuthenticateGuest(SystemInfo.deviceUniqueIdentifier, signedIn => {
                    // Any mode other than "tutorial" or "practice", null included, takes the match
                    // branch that creates a room.
                    if (mode == "tutorial")
                        Toolbox.scene.GoToLocation(Location.GameTutorial, false);
                    else if (mode == "practice")
                        UnityEngine.SceneManagement.SceneManager.LoadScene(Com.SelteTro.Loaded8s.Scenes.CardGameScene);
                    else
                        NetworkController.instance.CreateRoom("host-room", 0, true, GameLocation.Casino.ToString(), room =>
                            UnityEngine.SceneManagement.SceneManager.LoadScene(Com.SelteTro.Loaded8s.Scenes.CardGameScene));
                });
            };
            // Nothing runs yet: the handler acts only once the login scene loads after this call.
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += opener;
        }

        // A card: its front and back sprites, the effect animators and the shaker. It has no
        // collider: a ray over it meets the pile holding it.
        static GameObject CardPrefab()
        {
            // The card has three children: Front and Back, each with a SpriteRenderer, and Effects
            // holding the lightning and fire animators.
            GameObject go = Example.Build.Object("CardPrefab");
            GameObject front = Example.Build.Object("Front", go.transform);
            Example.Build.Add<SpriteRenderer>(front);
            GameObject back = Example.Build.Object("Back", go.transform);
            Example.Build.Add<SpriteRenderer>(back);
            GameObject effects = Example.Build.Object("Effects", go.transform);
            // The effects layer sits 0.01 units toward the camera from the card faces.
            effects.transform.localPosition = new Vector3(0f, 0f, -0.01f);
            Animator lightning = Example.Build.Add<Animator>(Example.Build.Object("Lightning", effects.transform));
            Animator fire = Example.Build.Add<Animator>(Example.Build.Object("Fire", effects.transform));
            // The shaker sits on the card's root with a duration of 1, so it moves the faces and
            // effects together.
            GameObjectShake shaker = Example.Build.Add<GameObjectShake>(go, s => { s.duration = 1f; });
            // Public fields are set directly; the four private ones go through SetSerialized.
            Example.Build.Add<Card>(go, c => {
                c.cardFront = front;
                c.cardBack = back;
                SetSerialized(c, "CardEffectAnimations", effects);
                SetSerialized(c, "lightningAnimator", lightning);
                SetSerialized(c, "fireAnimator", fire);
                SetSerialized(c, "shaker", shaker);
            });
            return go;
        }

        // The table prefab. Its draw pile holds a whole deck face down, in a fixed order (the
        // deck of local practice); the tutorial replaces it with DrawPile's fixed deck and a
        // networked match names each dealt card.
        static Table TablePrefab()
        {
            // The Table component gets the draw pile, both hand piles and two arrays of five
            // player piles.
            GameObject go = Example.Build.Object("Table");
            Table table = Example.Build.Add<Table>(go);
            // Each card added by DeckCard is placed one cardPosOffset further on, so 0.001 nearer
            // the camera per card: the first at z 0, the 53rd at z -0.052.
            table.drawPile = MakePile<DrawPile>("DrawPile", go.transform, new Vector2(6.5f, 0.4f), PileType.DrawPile, new Vector3(0f, 0f, -0.001f));
            // Adds 52 cards in rank-major order, so "2H" is added first and "AS" fifty-second.
            foreach (char rank in Ranks)
                foreach (char suit in Suits)
                    DeckCard(rank.ToString() + suit, table.drawPile);
            // "8L" is added last as the 53rd card, the only name outside the rank-by-suit grid.
            DeckCard("8L", table.drawPile);

            // A zero offset stacks every card of a hand pile at the same spot.
            table.playerHandPile = MakePile<HandPile>("PlayerHandPile", go.transform, new Vector2(6.5f, -3.4f), PileType.PlayerHandPile, new Vector3());
            GameObject flipArea = Example.Build.Object("FlipArea", table.playerHandPile.transform);
            // FlipArea sits 2 units above the hand pile. At world y -1.4 its 1-unit-tall box spans
            // -1.9 to -0.9, clear of the hand pile's own collider (-4.4 to -2.4).
            flipArea.transform.localPosition = new Vector3(0f, 2f, 0f);
            flipArea.layer = 12;
            table.playerHandPile.flipCardStartCollider = Example.Build.Add<BoxCollider2D>(flipArea, b => b.size = new Vector2(1.4f, 1f));
            // The gray cover is a child of the player's hand pile and starts inactive.
            table.playerHandPile.grayCover = Example.Build.Object("GrayCover", table.playerHandPile.transform);
            table.playerHandPile.grayCover.SetActive(false);
            table.opponentHandPile = MakePile<HandPile>("OpponentHandPile", go.transform, new Vector2(6.5f, 3.6f), PileType.OpponentHandPile, new Vector3());

            // Each side has exactly five piles, and the focus and mark objects in BuildTutorial
            // also come in fives.
            table.playerPiles = new PlayerPile[5];
            table.opponentPiles = new PlayerPile[5];
            for (int i = 0; i < 5; i++)
            {
                // x = -6.5 + 2.6 i gives -6.5, -3.9, -1.3, 1.3 and 3.9. With colliders 1.4 wide,
                // neighbouring piles leave 1.2-unit gaps. Player piles step -0.4 per card
                // (downward), opponent piles +0.4 (upward).
                table.playerPiles[i] = MakePlayerPile("PlayerPile" + i, go.transform, new Vector2(-6.5f + 2.6f * i, -1.2f), PileType.PlayerPile, i, -0.4f);
                table.opponentPiles[i] = MakePlayerPile("OpponentPile" + i, go.transform, new Vector2(-6.5f + 2.6f * i, 2.2f), PileType.OpponentPile, i, 0.4f);
            }
            return table;
        }

        /// <summary>
        /// Every pile gets a 1.4 by 2 BoxCollider2D. Cards have none, so a ray aimed at a card
        /// meets the collider of the pile holding it.
        /// </summary>
        static T MakePile<T>(string name, Transform parent, Vector2 at, PileType type, Vector3 offset) where T : Pile
        {
            GameObject go = Example.Build.Object(name, parent);
            go.transform.localPosition = new Vector3(at.x, at.y, 0f);
            // The collider is added before the pile component, so it is already present when that
            // component is added.
            Example.Build.Add<BoxCollider2D>(go, b => b.size = new Vector2(1.4f, 2f));
            return Example.Build.Add<T>(go, p => {
                // Each pile gets its own new empty list; no two piles share one.
                SetSerialized(p, "cards", new List<Card>());
                SetSerialized(p, "pileType", type);
                // cardPosOffset is the per-card step DeckCard multiplies by the card's index.
                p.cardPosOffset = offset;
            });
        }

        static PlayerPile MakePlayerPile(string name, Transform parent, Vector2 at, PileType type, int number, float step)
        {
            // Player piles always step -0.01 in z, so each later card is nearer the camera. Only
            // the y step differs per side.
            PlayerPile pile = MakePile<PlayerPile>(name, parent, at, type, new Vector3(0f, step, -0.01f));
            // pileNumber equals the loop index, 0 to 4, so "PlayerPile0" is number 0.
            SetSerialized(pile, "pileNumber", number);
            // Glow and win-glow objects are children of each pile, named from the pile (for
            // example "PlayerPile3Glow"), and start inactive.
            pile.glowy = Example.Build.Object(name + "Glow", pile.transform);
            pile.glowy.SetActive(false);
            pile.winGlowy = Example.Build.Object(name + "Win", pile.transform);
            pile.winGlowy.SetActive(false);
            return pile;
        }

        // A face-down card of the prefab's deck, as Card.SetIdentity and ConcealCard leave it.
        static void DeckCard(string name, Pile pile)
        {
            // Each call instantiates a fresh copy of whatever is loaded at the card-prefab path.
            GameObject go = (GameObject)Object.Instantiate(Resources.Load("Prefabs/CardPrefab", typeof(GameObject)));
            go.name = name;
            go.transform.SetParent(pile.transform, false);
            Card card = go.GetComponent<Card>();
            // Rank and suit come from the name's first and second characters: "QS" gives 'Q' and
            // 'S', and "8L" gives '8' and 'L'. A name shorter than two characters throws.
            card.Rank = (CardRank)name[0];
            card.Suit = (CardSuit)name[1];
            // rankValue is derived in two steps: RankCharToNumber turns the rank character into a
            // number, then ValueOfRank maps that number to a value.
            SetSerialized(card, "rankValue", Card.ValueOfRank(Card.RankCharToNumber(name[0])));
            // The front sprite is a new Sprite carrying only the card's name.
            card.cardFront.GetComponent<SpriteRenderer>().sprite = new Sprite { name = name };
            // The card is turned 180° about the vertical axis and its front sprite is mirrored,
            // the same face-down state the existing note ascribes to SetIdentity and ConcealCard.
            card.transform.rotation = Quaternion.AngleAxis(180, Vector3.up);
            card.cardFront.GetComponent<SpriteRenderer>().flipX = true;
            // AddCard must run first, because the position below is taken from the pile's count
            // after adding.
            pile.AddCard(card);
            // The newly added card sits at index Count - 1. With the draw pile's offset, the 10th
            // card lands at (0, 0, -0.009).
            go.transform.localPosition = pile.cardPosOffset * (pile.Count - 1);
        }

        // The sprites GuiController.GetCardSprite finds: the card fronts and, for each deck
        // colour, the back ("00L01x", its transparent "00L01xT") and the loaded eight ("8LL01x").
        static List<Sprite> CardSprites()
        {
            // The list holds the 52 fronts first, then three sprites per colour, 67 in all.
            var sprites = new List<Sprite>();
            foreach (char rank in Ranks)
                foreach (char suit in Suits)
                    sprites.Add(new Sprite { name = rank.ToString() + suit });
            // Colours 1 to 5 are formatted as two hex digits: colour 1 gives "L01x", so its names
            // are "00L01x", "00L01xT" and "8LL01x".
            for (int colour = 1; colour <= 5; colour++)
            {
                string suffix = "L" + colour.ToString("X2") + "x";
                sprites.Add(new Sprite { name = "00" + suffix });
                sprites.Add(new Sprite { name = "00" + suffix + "T" });
                sprites.Add(new Sprite { name = "8L" + suffix });
            }
            return sprites;
        }

        static Com.SelteTro.Loaded8s.Timer BuildTimer(string name, Transform parent)
        {
            GameObject go = Example.Build.UI(name, parent);
            // The fill image is a child of the timer object and is handed to the Timer as
            // TimerFiller.
            Image fill = Example.Build.UI<Image>(name + " Fill", go.transform);
            Com.SelteTro.Loaded8s.Timer timer = Example.Build.Add<Com.SelteTro.Loaded8s.Timer>(go, t => t.TimerFiller = fill);
            // Deactivated after the Timer is added, so every timer starts hidden.
            go.SetActive(false);
            return timer;
        }

        /// <summary>
        /// Builds one in-game profile. Every child is named from the prefix ("Player" or
        /// "Opponent"), so the two profiles don't clash by name.
        /// </summary>
        static ProfileController BuildProfile(string name, Transform parent)
        {
            GameObject go = Example.Build.UI(name + " Profile", parent);
            Transform t = go.transform;
            return Example.Build.Add<ProfileController>(go, p => {
                // The profile block is the profile's own object.
                p.profileBlock = go;
                p.profilePicture = Example.Build.UI<Image>(name + " Picture", t);
                p.backgroundPicture = Example.Build.UI<Image>(name + " Background", t);
                p.teamPicture = Example.Build.UI<Image>(name + " Team", t);
                p.experience = Example.Build.UI<ExperienceSlider>(name + " Experience", t);
                // The fill image is a child of the slider it fills.
                p.experience.fill = Example.Build.UI<Image>(name + " Experience Fill", p.experience.transform);
                p.level = Example.Build.Label(name + " Level", t);
                p.yonies = Example.Build.Label(name + " Yonies", t);
                p.displayName = Example.Build.Label(name + " Name", t);
                p.juicePoints = Example.Build.Label(name + " Juice Points", t);
                // The default picture and the two backgrounds are new named Sprites.
                p.defaultPic = new Sprite { name = "default" };
                p.maleBackground = new Sprite { name = "male" };
                p.femaleBackground = new Sprite { name = "female" };
            });
        }

        // The end screen slides in from below over the blurred table. Its best hand shows the
        // cards' faces from a pool holding an image per card name.
        static EndGameScreen BuildEndScreen(Transform ui)
        {
            // The screen's root holds the slider; the end panel and its contents sit inside it.
            GameObject go = Example.Build.UI("End Screen", ui);
            SlidingUIElement slider = Example.Build.Add<SlidingUIElement>(go, s => {
                // Hidden at start and sliding out toward the bottom, with its shown position at
                // the zero vector.
                s.hideOnStart = true;
                s.hideDirection = RectTransformExtensions.Direction.BOTTOM;
                s.origPos = new Vector2();
            });
            DisappearingUIElement panel = Example.Build.Panel("End Panel", go.transform);
            Transform t = panel.transform;

            // End status and best hand come from TableScene's builders. The best hand receives the
            // face pool built just below.
            EndStatus status = TableScene.BuildEndStatus(t);
            BestHandUi bestHand = TableScene.BuildBestHand(t, FacesPool(t));

            GameObject teamExp = Example.Build.UI("Team Experience", t);
            // The team experience block starts inactive. Its points label is its child, so that
            // label hides with it.
            teamExp.SetActive(false);
            // View score sits on the screen's root, outside the end panel, and starts hidden.
            Image viewScore = Example.Build.Button("View Score Button", go.transform, "View score").GetComponent<Image>();
            viewScore.gameObject.SetActive(false);
            EndGameScreen screen = Example.Build.Add<EndGameScreen>(go, e => {
                e.endStatus = status;
                e.result = Example.Build.Label("Result", t);
                e.endYonies = Example.Build.Label("End Yonies", t);
                e.juicePoints = Example.Build.Label("End Juice Points", t);
                e.teamExp = teamExp;
                e.tmxp = Example.Build.Label("Team Experience Points", teamExp.transform);
                e.exp = Example.Build.Label("Experience Points", t);
                e.bestHand = bestHand;
                e.sui = slider;
                e.dui = panel;
                e.viewScore = viewScore;
            });
            // View score calls Appear and View table calls Disappear on the same screen, so the
            // two buttons switch between the screen and the table.
            viewScore.GetComponent<Button>().onClick.AddPersistentListener(screen.Appear);
            Example.Build.Button("Table View Button", t, "View table").onClick.AddPersistentListener(screen.Disappear);
            return screen;
        }

        // The pool BestHandUi reads: an inactive card per name, with the image of its face.
        static CardsController FacesPool(Transform parent)
        {
            // The pool's root holds one child per card name.
            GameObject go = Example.Build.UI("Card Faces", parent);
            // These are the same 52 names as the deck, plus "8L", giving 53 faces.
            var names = new List<string>();
            foreach (char rank in Ranks)
                foreach (char suit in Suits)
                    names.Add(rank.ToString() + suit);
            names.Add("8L");
            foreach (string name in names)
            {
                GameObject face = Example.Build.UI(name, go.transform);
                // Each face starts inactive.
                face.SetActive(false);
                // The face's Image carries a new Sprite named after the card.
                Image image = Example.Build.Add<Image>(face, i => i.sprite = new Sprite { name = name });
                // Fully qualified, because the file's Card alias names the other Card type. The
                // image is stored in this Card's private "_me" field.
                Example.Build.Add<Com.SelteTro.Loaded8s.GameTable.Card>(face, c => SetSerialized(c, "_me", image));
            }
            // The controller gets one back named "red" and an empty cards list, even though 53
            // face objects sit under it.
            return Example.Build.Add<CardsController>(go, c => {
                c.backs = new List<CardsController.CardBack> { new CardsController.CardBack { name = "red" } };
                c.cards = new List<Com.SelteTro.Loaded8s.GameTable.Card>();
            });
        }

        // The tutorial's message box (kept active, faded out, so that it wakes with the scene) and
        // the focus highlights over the player's piles: PlayerPileFocusController counts the piles
        // from 0, TutorialGlowyController from 1.
        static void BuildTutorial(Transform ui)
        {
            // The message box stays active with its CanvasGroup alpha at 0, so it is invisible yet
            // awake from the first frame.
            GameObject go = Example.Build.UI("Tutorial Message", ui);
            Example.Build.Add<CanvasGroup>(go, g => g.alpha = 0f);
            Example.Build.Add<DisappearingUIElement>(go);
            Text text = Example.Build.Label("Tutorial Text", go.transform);
            // The line fitter goes on the text's own object and is handed to the message as its
            // box.
            LineFitter fitter = Example.Build.Add<LineFitter>(text.gameObject);
            Image hand = Example.Build.UI<Image>("Tutorial Hand", go.transform);
            Example.Build.Add<TutorialMessage>(go, m => {
                m.messageBox = fitter;
                m.hand = hand;
            });

            // Focus objects are named "Focus0".."Focus4" to match PlayerPileFocusController's
            // pile0..pile4 fields. The arrows are named "Arrow1".."Arrow4" for arrow1..arrow4.
            GameObject focus = Example.Build.UI("Pile Focus", ui);
            var glowies = new TutorialGlowy[5];
            for (int i = 0; i < 5; i++)
            {
                glowies[i] = Example.Build.UI<TutorialGlowy>("Focus" + i, focus.transform);
                glowies[i].gameObject.SetActive(false);
            }
            var arrows = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                arrows[i] = Example.Build.UI("Arrow" + (i + 1), focus.transform);
                arrows[i].SetActive(false);
            }
            // Each field takes the array element of the same number: pile0 takes glowies[0], and
            // arrow1 takes arrows[0].
            Example.Build.Add<PlayerPileFocusController>(focus, f => {
                f.pile0 = glowies[0]; f.pile1 = glowies[1]; f.pile2 = glowies[2]; f.pile3 = glowies[3]; f.pile4 = glowies[4];
                f.arrow1 = arrows[0]; f.arrow2 = arrows[1]; f.arrow3 = arrows[2]; f.arrow4 = arrows[3];
            });

            // Marks are named "Mark1".."Mark5" to match TutorialGlowyController's pile1..pile5, so
            // marked[0] goes to pile1.
            GameObject marks = Example.Build.UI("Pile Marks", ui);
            var marked = new TutorialGlowy[5];
            for (int i = 0; i < 5; i++)
            {
                marked[i] = Example.Build.UI<TutorialGlowy>("Mark" + (i + 1), marks.transform);
                marked[i].gameObject.SetActive(false);
            }
            Example.Build.Add<TutorialGlowyController>(marks, g => {
                g.pile1 = marked[0]; g.pile2 = marked[1]; g.pile3 = marked[2]; g.pile4 = marked[3]; g.pile5 = marked[4];
            });
        }

        // A private serialized field, as the scene file sets it.
        static void SetSerialized(object target, string field, object value)
        {
            // Walks from the runtime type up through its base types. GetField never returns a base
            // class's private field when searched from a derived type, so each level has to be
            // asked in turn.
            for (System.Type type = target.GetType(); type != null; type = type.BaseType)
            {
                // Only non-public instance fields declared on this exact type are searched. A
                // public field of the same name is not found and ends in the exception below.
                FieldInfo f = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                // The first match wins, so a field on a derived type shadows one of the same name
                // on a base. SetValue throws if the value's type doesn't fit the field.
                if (f != null) { f.SetValue(target, value); return; }
            }
            // Reached only when no type in the chain declares the field. The exception names the
            // runtime type, not the type that was expected to declare it.
            throw new System.MissingFieldException(target.GetType().Name, field);
        }
    }
}
