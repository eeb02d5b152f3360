// Builds the "Table" scene: the card table (the player's and the opponent's five piles, the hand
// pile with its flipper, the cards pool holding a card prototype for each card name, the turn
// timer, the pile flags), the hand evaluator and its announcer, the two match controllers (the
// offline one against the computer and the online one with its protocol; each turns itself off
// when the other one's case holds), the overlays (waiting, players, end of game), the hints and
// the sound menu. Piles are named "Player Pile 0".."Player Pile 4" (0 is the hole pile) and
// "Opponent Pile 0".."Opponent Pile 4"; a pile's glow ("PlayerPile2Glow", one word so that `drag`
// can name it) shows while the pile takes the hand card; a dealt card is named by its card ("KH",
// "0S" for a ten, "8L" for a loaded eight): `click Player Pile 2` places it, `click KH` turns it over.
using System.Collections.Generic;
using System.Reflection;
using Com.SelteTro.Loaded8s;
using Com.SelteTro.Loaded8s.GameTable;
using Com.SelteTro.Loaded8s.Practice;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;
using Card = Com.SelteTro.Loaded8s.GameTable.Card;
using Pile = Com.SelteTro.Loaded8s.GameTable.Pile;

namespace Example.Scenes
{
    /// <summary>
    /// Holds only static builders: Build creates the shared pieces once (pool, piles, hand, timer,
    /// evaluator, overlay) and hands the same instances to TableController, HandEvaluator,
    /// HandAnimator and both match controllers, so they all act on one set of objects.
    /// </summary>
    public static class TableScene
    {
        /// <summary>The card backs CardsController.SetDeck knows, by the names the table server sends.</summary>
        public static readonly string[] Backs = { "red", "blue", "green", "black", "gold" };

        /// <summary>
        /// The order matters: the camera exists before the canvas takes it, every table part exists
        /// before the TableController lambda assigns it, and the evaluator, overlay and hints exist
        /// before the controllers that reference them.
        /// </summary>
        public static void Build()
        {
            // The canvas is drawn by this camera, one world unit a screen pixel.
            GameObject cameraObject = Example.Build.Object("Main Camera");
            cameraObject.tag = "MainCamera";
            // Centring the camera and setting the orthographic size to half the screen height
            // makes the view span exactly the screen; e.g. a 1920x1080 screen gives size 540 with
            // the camera at (960, 540), so the view covers y 0 to 1080; z -100 keeps it in front
            // of the canvas.
            cameraObject.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, -100f);
            Camera camera = Example.Build.Add<Camera>(cameraObject, c => { c.orthographic = true; c.orthographicSize = Screen.height / 2f; });
            // Both blur components sit on the camera, so they act on the whole rendered table.
            Example.Build.Add<BlurOptimized>(cameraObject);
            Example.Build.Add<BlurFader>(cameraObject);

            Canvas canvas = Example.Build.Canvas("Table Canvas");
            canvas.worldCamera = camera;
            Transform ui = canvas.transform;

            GameObject tableObject = Example.Build.UI("Table", ui);
            CardsController pool = BuildCardsPool(tableObject.transform);
            // Opponent piles form a row at y 600 and player piles a row at y 200; the placement
            // offsets have opposite signs for the two rows.
            List<Pile> opponentPiles = BuildPiles("Opponent Pile ", tableObject.transform, 600f, new Vector3(0f, 20f, 0f));
            List<Pile> playerPiles = BuildPiles("Player Pile ", tableObject.transform, 200f, new Vector3(0f, -20f, 0f));
            // The right-hand column at x 1160 holds, from the bottom: the flip button (60), the
            // hand pile (200), the timer (360) and the pool (600).
            Pile hand = MakePile("Hand Pile", tableObject.transform, new Vector2(1160f, 200f), new Vector3());
            Flipper flipper = Example.Build.Add<Flipper>(hand.gameObject);
            // Place returns the component it was given, so the button's click can be wired in the
            // same expression; a click calls the flipper on the hand pile.
            Place(Example.Build.Button("Flip Button", tableObject.transform, "Flip"), new Vector2(1160f, 60f)).onClick.AddPersistentListener(flipper.FlipButtonClicked);
            // BuildTimer leaves the timer object inactive; Place only moves its RectTransform.
            Timer timer = BuildTimer("Timer", tableObject.transform);
            Place(timer, new Vector2(1160f, 360f));
            // The win flags are built here but only MultiPlayerController receives them.
            WinnerFlags playerFlags = BuildFlags("Player Flags", tableObject.transform);
            WinnerFlags opponentFlags = BuildFlags("Opponent Flags", tableObject.transform);

            TableController table = Example.Build.Add<TableController>(tableObject, t => {
                t.cardPool = pool;
                t.handPile = hand;
                t.timer = timer;
                // These are the same List instances BuildPiles returned, not copies.
                t.playerPiles = playerPiles;
                t.opponentPiles = opponentPiles;
            });
            HandEvaluator evaluator = Example.Build.Add<HandEvaluator>(tableObject, e => {
                // ToArray makes a new array holding the same Pile references, so the evaluator
                // looks at the player's five piles only.
                e.piles = playerPiles.ToArray();
                e.cards = pool;
            });

            GameObject announcer = Example.Build.UI("Hand Announcer", ui);
            Animator animator = Example.Build.Add<Animator>(announcer);
            // The announcer's animator controller rests in its "Idle" state between announcements.
            animator.CrossFade(Animator.StringToHash("Idle"), 0f, 0, 0f);
            AudioSource handName = Example.Build.Add<AudioSource>(announcer);
            Example.Build.Add<HandAnimator>(announcer, a => {
                a.evaluator = evaluator;
                a.animator = animator;
                a.handNameSource = handName;
                // Ten clips, each named after the poker hand one above its index:
                // handNameSounds[0] is named after (PokerHandType)1 and handNameSounds[9] after
                // (PokerHandType)10; a value the enum does not define is named by its number.
                a.handNameSounds = new AudioClip[10];
                for (int i = 0; i < a.handNameSounds.Length; i++)
                    a.handNameSounds[i] = new AudioClip { name = ((PokerHandType)(i + 1)).ToString() };
            });

            OverlayUIController overlay = BuildOverlay(ui, pool);
            HintMessanger hints = BuildHints(ui);
            BuildSoundMenu(ui);

            // The single player controller gets no win flags and no hint messenger, unlike the
            // multiplayer one.
            GameObject single = Example.Build.Object("Single Player", ui);
            AudioSource singlePlacement = Example.Build.Add<AudioSource>(single);
            Example.Build.Add<SinglePlayerController>(single, s => {
                s.table = table;
                s.cards = pool;
                s.evaluator = evaluator;
                s.overlayUI = overlay;
                s.cardPlacementSource = singlePlacement;
            });

            GameObject multi = Example.Build.Object("Multi Player", ui);
            AudioSource multiPlacement = Example.Build.Add<AudioSource>(multi);
            // The protocol component shares the object with the multiplayer controller and is
            // added before it.
            Example.Build.Add<ClientServerProtocol>(multi);
            Example.Build.Add<MultiPlayerController>(multi, m => {
                m.overlayUI = overlay;
                m.cardsPool = pool;
                m.table = table;
                m.evaluator = evaluator;
                m.playerWinFlags = playerFlags;
                m.opponentWinFlags = opponentFlags;
                m.cardPlacementSource = multiPlacement;
                m.hintMessanger = hints;
            });
        }

        // The pool: a Pile holding an inactive prototype for every card name (52 cards, the
        // loaded eight "8L" and the face-down "00"), from which cards are created.
        static CardsController BuildCardsPool(Transform parent)
        {
            GameObject go = Example.Build.UI("Cards Pool", parent);
            Place(go.transform, new Vector2(1160f, 600f));
            var names = new List<string>();
            // Ranks run outer and suits inner, giving 13 x 4 = 52 names in the order "2H", "2C",
            // "2D", "2S", "3H" and so on; "0" is the ten's rank.
            foreach (char rank in "234567890JQKA")
                foreach (char suit in "HCDS")
                    names.Add(rank.ToString() + suit);
            // After the 52 cards, "8L" is index 52 and "00" index 53, for 54 names in all.
            names.Add("8L");
            names.Add("00");
            var prototypes = new List<Card>();
            // The prototypes list keeps the order of the names list.
            foreach (string name in names)
                prototypes.Add(CardPrototype(name, go.transform));
            return Example.Build.Add<CardsController>(go, c => {
                // The pile, deck and card-front lists start empty; only the prototypes and backs
                // are filled here.
                c.cardsInPile = new List<Card>();
                c.backs = new List<CardsController.CardBack>();
                // One back per Backs entry, in the same order, with sprites named from it; e.g.
                // "red" gives "red back", "red cutout" and "red eight".
                foreach (string back in Backs)
                    c.backs.Add(new CardsController.CardBack {
                        name = back,
                        full = new Sprite { name = back + " back" },
                        cutout = new Sprite { name = back + " cutout" },
                        eight = new Sprite { name = back + " eight" }
                    });
                c.deck = new List<string>();
                c.cardFronts = new List<Sprite>();
                c.cards = prototypes;
            });
        }

        // A card: its face (the Image "me") on a flipping element, and the cover shown when face down.
        static Card CardPrototype(string name, Transform parent)
        {
            GameObject go = Example.Build.UI(name, parent);
            // The object is inactive before its components are added, so in Unity their Awake
            // waits until a card is activated.
            go.SetActive(false);
            // The face sprite carries the card's own name, e.g. "KH".
            Image face = Example.Build.Add<Image>(go, i => i.sprite = new Sprite { name = name });
            FlippingUIElement flipping = Example.Build.Add<FlippingUIElement>(go, f => f.flipAxis = FlippingUIElement.Axis.Y);
            // The cover is a child of the card and starts inactive, so a new card shows its face.
            Image cover = Example.Build.UI<Image>("Cover", go.transform);
            cover.gameObject.SetActive(false);
            return Example.Build.Add<Card>(go, c => {
                // _me and _cover are private serialized fields of Card, so they are set by
                // reflection rather than assigned.
                SetSerialized(c, "_me", face);
                SetSerialized(c, "_cover", cover);
                c.flipper = flipping;
            });
        }

        static List<Pile> BuildPiles(string name, Transform parent, float y, Vector3 offset)
        {
            var piles = new List<Pile>();
            // Five piles, index 0 first, spaced 180 pixels apart from x 200; e.g. "Player Pile 3"
            // is centred at (740, 200).
            for (int i = 0; i < 5; i++)
                piles.Add(MakePile(name + i, parent, new Vector2(200f + i * 180f, y), offset));
            return piles;
        }

        static Pile MakePile(string name, Transform parent, Vector2 at, Vector3 offset)
        {
            GameObject go = Example.Build.UI(name, parent);
            // Every pile, the hand pile included, is 100 by 140 pixels.
            Place(go.transform, at).sizeDelta = new Vector2(100f, 140f);
            Example.Build.Add<Image>(go);
            // The glow is an Image child of the pile and becomes the pile's private eyeCatcher
            // field below.
            Image glow = Example.Build.UI<Image>(name.Replace(" ", "") + "Glow", go.transform);
            return Example.Build.Add<Pile>(go, p => {
                p.cardsInPile = new List<Card>();
                SetSerialized(p, "placementOffset", offset);
                SetSerialized(p, "eyeCatcher", glow);
            });
        }

        static Timer BuildTimer(string name, Transform parent)
        {
            GameObject go = Example.Build.UI(name, parent);
            // The fill is a child of the timer and is handed to it as TimerFiller.
            Image fill = Example.Build.UI<Image>(name + " Fill", go.transform);
            Timer timer = Example.Build.Add<Timer>(go, t => t.TimerFiller = fill);
            // Deactivation follows Add, after the component and its fill are in place; the rematch
            // timer is built the same way.
            go.SetActive(false);
            return timer;
        }

        static WinnerFlags BuildFlags(string name, Transform parent)
        {
            GameObject go = Example.Build.UI(name, parent);
            var flags = new GameObject[5];
            // Five flag images per side, named e.g. "Player Flags 0" to "Player Flags 4".
            for (int i = 0; i < flags.Length; i++)
                flags[i] = Example.Build.UI<Image>(name + " " + i, go.transform).gameObject;
            return Example.Build.Add<WinnerFlags>(go, w => w.flags = flags);
        }

        static OverlayUIController BuildOverlay(Transform ui, CardsController pool)
        {
            GameObject go = Example.Build.UI("Overlay", ui);
            DisappearingUIElement waiting = Example.Build.Panel("Waiting For Player", go.transform);
            Example.Build.Label("Waiting Text", waiting.transform, "Waiting for an opponent...");
            ProfileBlock player = BuildProfile("Player Profile", go.transform);
            ProfileBlock opponent = BuildProfile("Opponent Profile", go.transform);
            EndGameOverlay endGame = BuildEndGame(go.transform, pool);
            OverlayUIController overlay = Example.Build.Add<OverlayUIController>(go, o => {
                o.waitingForPlayer = waiting;
                o.endGameOverlay = endGame;
                o.player = player;
                o.opponent = opponent;
            });
            // Each button is created after the overlay so its click can target the overlay's
            // methods; this one and "End Exit Button" both call ExitButtonClicked.
            Example.Build.Button("Exit Button", go.transform, "Exit").onClick.AddPersistentListener(overlay.ExitButtonClicked);
            Example.Build.Button("Rematch Button", endGame.rematch.transform, "Rematch").onClick.AddPersistentListener(overlay.Rematch);
            Example.Build.Button("New Game Button", endGame.rematch.transform, "New game").onClick.AddPersistentListener(overlay.NewGame);
            Example.Build.Button("End Exit Button", endGame.hider.transform, "Leave").onClick.AddPersistentListener(overlay.ExitButtonClicked);
            // Find looks the buttons up by the names given just above; if a name differs, Find
            // returns null and reading .gameObject throws.
            endGame.rematch.rematchButton = endGame.rematch.transform.Find("Rematch Button").gameObject;
            endGame.rematch.newGameButton = endGame.rematch.transform.Find("New Game Button").gameObject;
            return overlay;
        }

        static ProfileBlock BuildProfile(string name, Transform parent)
        {
            DisappearingUIElement panel = Example.Build.Panel(name, parent);
            Transform t = panel.transform;
            return Example.Build.Add<ProfileBlock>(panel.gameObject, p => {
                // Every profile part is a child of the panel, named after the profile, e.g.
                // "Player Profile Picture".
                p.profilePicture = Example.Build.UI<Image>(name + " Picture", t);
                p.backgroundPicture = Example.Build.UI<Image>(name + " Background", t);
                p.teamPicture = Example.Build.UI<Image>(name + " Team", t);
                p.experience = Example.Build.UI<ExperienceSlider>(name + " Experience", t);
                // The experience fill is a child of the slider object, not of the panel.
                p.experience.fill = Example.Build.UI<Image>(name + " Experience Fill", p.experience.transform);
                p.level = Example.Build.Label(name + " Level", t);
                p.yonies = Example.Build.Label(name + " Yonies", t);
                p.displayName = Example.Build.Label(name + " Name", t);
                p.juicePoints = Example.Build.Label(name + " Juice Points", t);
                p.maleBackground = new Sprite { name = "male" };
                p.femaleBackground = new Sprite { name = "female" };
                // The panel that holds the profile is also the component the profile hides and
                // shows.
                p.hider = panel;
            });
        }

        // The end screen slides in from below; its panel fades in over the blurred table, and the
        // "View Score" button brings it back once it was hidden to look at the table.
        static EndGameOverlay BuildEndGame(Transform parent, CardsController pool)
        {
            GameObject go = Example.Build.UI("End Game", parent);
            SlidingUIElement slider = Example.Build.Add<SlidingUIElement>(go, s => {
                // The slider starts hidden and hides towards the bottom of the screen, with a zero
                // original position.
                s.hideOnStart = true;
                s.hideDirection = RectTransformExtensions.Direction.BOTTOM;
                s.origPos = new Vector2();
            });
            DisappearingUIElement panel = Example.Build.Panel("End Game Panel", go.transform);
            Transform t = panel.transform;

            EndStatus status = TableScene.BuildEndStatus(t);
            BestHandUi bestHand = TableScene.BuildBestHand(t, pool);

            GameObject rematchObject = Example.Build.UI("Rematch", t);
            // The rematch timer is built inside the lambda, as a child of the rematch object, and
            // starts inactive.
            EndGameRematch rematch = Example.Build.Add<EndGameRematch>(rematchObject, r => r.timer = BuildTimer("Rematch Timer", rematchObject.transform));

            GameObject teamExp = Example.Build.UI("Team Experience", t);
            // The View Score button is a child of the end game object, not of the panel, and
            // starts inactive.
            Image viewScore = Example.Build.Button("View Score Button", go.transform, "View score").GetComponent<Image>();
            viewScore.gameObject.SetActive(false);
            EndGameOverlay endGame = Example.Build.Add<EndGameOverlay>(go, e => {
                e.endStatus = status;
                e.result = Example.Build.Label("Result", t);
                e.endYonies = Example.Build.Label("End Yonies", t);
                e.juicePoints = Example.Build.Label("End Juice Points", t);
                e.teamExp = teamExp;
                e.tmxp = Example.Build.Label("Team Experience Points", teamExp.transform);
                e.exp = Example.Build.Label("Experience Points", t);
                e.bestHand = bestHand;
                e.slider = slider;
                e.hider = panel;
                e.viewScore = viewScore;
                e.rematch = rematch;
            });
            // Show and Hide are wired only after the overlay exists: View Score shows it, View
            // Table hides it.
            viewScore.GetComponent<Button>().onClick.AddPersistentListener(endGame.Show);
            Example.Build.Button("Table View Button", t, "View table").onClick.AddPersistentListener(endGame.Hide);
            return endGame;
        }

        /// <summary>The end screen's win or loss status, with the place of the player's avatar
        /// (both tables' end screens hold it).</summary>
        public static EndStatus BuildEndStatus(Transform parent)
        {
            GameObject statusObject = Example.Build.UI("End Status", parent);
            Example.Build.Add<Animator>(statusObject);
            return Example.Build.Add<EndStatus>(statusObject, s => {
                s.im = Example.Build.UI<Image>("End Status Image", statusObject.transform);
                s.parent = statusObject.transform;
                s.prefabPosition = Example.Build.Object("Avatar Position", statusObject.transform).transform;
                // The avatar transform starts as the same Transform as the avatar position object.
                s.avatarTransform = s.prefabPosition;
                s.winSound = Example.Build.Add<AudioSource>(Example.Build.Object("Win Sound", statusObject.transform));
                s.loseSound = Example.Build.Add<AudioSource>(Example.Build.Object("Lose Sound", statusObject.transform));
                s.starParticle = Example.Build.Add<ParticleSystem>(Example.Build.Object("Stars", statusObject.transform));
            });
        }

        /// <summary>The best hand's five cards, showing the faces of the pool's cards.</summary>
        public static BestHandUi BuildBestHand(Transform parent, CardsController pool)
        {
            GameObject bestHandObject = Example.Build.UI("Best Hand", parent);
            return Example.Build.Add<BestHandUi>(bestHandObject, b => {
                b.cardsPool = pool;
                b.cards = new List<Image>();
                // Five images, "Best Hand Card 0" to "Best Hand Card 4", one per card of a hand.
                for (int i = 0; i < 5; i++)
                    b.cards.Add(Example.Build.UI<Image>("Best Hand Card " + i, bestHandObject.transform));
            });
        }

        // Hint panels stay active (faded out) so that they wake with the scene.
        static HintMessanger BuildHints(Transform ui)
        {
            GameObject go = Example.Build.UI("Hints", ui);
            HintMessanger hints = Example.Build.Add<HintMessanger>(go);
            // The top and bottom panels get the same messenger, whose Close both of their close
            // buttons call.
            hints.top = HintPanel("Top Hint", go.transform, hints);
            hints.bot = HintPanel("Bottom Hint", go.transform, hints);
            return hints;
        }

        static HintPanel HintPanel(string name, Transform parent, HintMessanger hints)
        {
            GameObject go = Example.Build.UI(name, parent);
            // An alpha of 0 hides the panel while it stays active.
            Example.Build.Add<CanvasGroup>(go, g => g.alpha = 0f);
            Example.Build.Add<DisappearingUIElement>(go);
            Text text = Example.Build.Label(name + " Text", go.transform);
            // The line fitter sits on the label's own object.
            LineFitter fitter = Example.Build.Add<LineFitter>(text.gameObject);
            Button close = Example.Build.Button(name + " Close", go.transform, "Tap to close");
            close.onClick.AddPersistentListener(hints.Close);
            return Example.Build.Add<HintPanel>(go, h => {
                h.tapToClose = close.gameObject;
                h.fitter = fitter;
            });
        }

        static void BuildSoundMenu(Transform ui)
        {
            GameObject go = Example.Build.UI("Sound Overlay", ui);
            GameObject menu = Example.Build.UI("Sound Menu", go.transform);
            SoundOverlay sound = Example.Build.Add<SoundOverlay>(go, s => {
                s.menu = menu;
                s.music = Example.Build.Label("Music Text", menu.transform, "Music");
                s.sound = Example.Build.Label("Sound Text", menu.transform, "Sound");
                s.musicOn = Example.Build.Button("Music On Button", menu.transform, "Music on");
                s.musicOff = Example.Build.Button("Music Off Button", menu.transform, "Music off");
                s.soundOn = Example.Build.Button("Sound On Button", menu.transform, "Sound on");
                s.soundOff = Example.Build.Button("Sound Off Button", menu.transform, "Sound off");
            });
            // The menu starts closed; the Sound button toggles it.
            menu.SetActive(false);
            Example.Build.Button("Sound Menu Button", go.transform, "Sound").onClick.AddPersistentListener(sound.ToggleMenu);
            // The on and off buttons of each setting call the same toggle method.
            sound.musicOn.onClick.AddPersistentListener(sound.ToggleMusic);
            sound.musicOff.onClick.AddPersistentListener(sound.ToggleMusic);
            sound.soundOn.onClick.AddPersistentListener(sound.ToggleSound);
            sound.soundOff.onClick.AddPersistentListener(sound.ToggleSound);
        }

        // Puts a UI object's centre at a point of the table canvas (screen pixels from its lower left).
        static T Place<T>(T component, Vector2 at) where T : Component
        {
            // The cast throws if the component's transform is not a RectTransform.
            var rect = (RectTransform)component.transform;
            // The offset is half the screen; e.g. on 1920x1080, (1160, 600) becomes an anchored
            // position of (200, 60).
            rect.anchoredPosition = at - new Vector2(Screen.width / 2f, Screen.height / 2f);
            return component;
        }

        static RectTransform Place(Transform t, Vector2 at)
        {
            // RectTransform is a Component, so this overload casts and reuses the generic one.
            return Place((RectTransform)t, at);
        }

        // A private serialized field, as the scene file sets it.
        static void SetSerialized(object target, string field, object value)
        {
            // The walk runs from the object's own type up through its base types, so a private
            // field declared on a base class is found too.
            for (System.Type type = target.GetType(); type != null; type = type.BaseType)
            {
                // DeclaredOnly limits each lookup to one type's own fields; the first type that
                // declares the name wins.
                FieldInfo f = type.GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                // If no type declares the field, nothing is set and nothing is reported; a value
                // of the wrong type makes SetValue throw.
                if (f != null) { f.SetValue(target, value); return; }
            }
        }
    }
}
