/*
 * Buys items in the shops of the running game. A new player is signed up through the form, shops
 * are opened from the global UI, items are chosen and the confirmation boxes answered by button.
 * The helpers wait on screen state: Shown for an object fully faded in, Message for a box showing
 * a key's localised text, and Answer for the box to close. Yonies, juice points, owned items and
 * the avatar are then read from Toolbox.game.playerData.
 */
using System;
using System.IO;
using Com.SelteTro.Loaded8s;
using SmartLocalization;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class StoreTests
{
    /// <summary>Signs a new player up through the login form; a new player starts with the
    /// tutorial's starter shop (store type 5).</summary>
    static GameSession Registered()
    {
        var game = new GameSession();
        game.RunUntil(() => LoginController.instance != null && LoginController.instance.mainPanel.group.alpha == 1f, what: "the login panel");
        // Each line types into one named field of the registration form.
        foreach (string line in new[] { "RegisterUsername buyer", "RegisterPassword secret12", "ConfirmPassword secret12", "DisplayName Buyer", "Email b@x.com" })
            game.host.Run("type " + line);
        game.Click("Register Button");
        Shown(game, "Item starter_beer");
        return game;
    }

    /// <summary>Waits until the object is on screen: active and faded in.</summary>
    static void Shown(GameSession game, string name)
    {
        game.RunUntil(() => {
            GameObject go = GameSession.Find(name);
            if (go == null) return false;
            // An object counts as hidden if it or any parent has a CanvasGroup below full alpha,
            // since a faded parent hides its children.
            for (Transform t = go.transform; t != null; t = t.parent)
                if (t.GetComponent<CanvasGroup>() != null && t.GetComponent<CanvasGroup>().alpha < 1f) return false;
            return true;
        }, what: name);
    }

    /// <summary>Waits for the message box to show the text of the key.</summary>
    static void Message(GameSession game, string key)
    {
        // The key is turned into text in the current language first, so the wait compares the box
        // with that exact string.
        string text = LanguageManager.Instance.GetTextValue(key);
        game.RunUntil(() => GameSession.Find("Message Blocker") != null && GameSession.Find("Message Text").GetComponent<Text>().text == text, what: key);
    }

    static void Answer(GameSession game, string button)
    {
        game.Click(button);
        game.RunUntil(() => GameSession.Find("Message Blocker") == null, what: "the message to close");
        game.Run(1);
    }

    static void Buy(GameSession game, string item, string shop)
    {
        // The game runs once between choosing the item and buying, so the detail panel holds that
        // item when the buy is asked for.
        game.Click("Item " + item);
        game.Run(1);
        game.Click(shop + " Buy Button");
    }

    /// <summary>The registered player, out of the tutorial, opens a shop from the global UI.</summary>
    static void OpenShop(GameSession game, string shop, string firstItem)
    {
        // An open store, such as the tutorial's starter shop, is closed and awaited first, so the
        // Shop Button opens the one asked for.
        Toolbox.store.CloseStore();
        game.RunUntil(() => GameSession.Find("Store Main") == null);
        Shown(game, "Shop Button");
        game.Click("Shop Button");
        Shown(game, "Open " + shop + " Button");
        game.Click("Open " + shop + " Button");
        Shown(game, "Item " + firstItem);
    }

    [Fact]
    public void TheTutorialsFirstPurchaseIsPaidAndLeadsToThePracticeTable()
    {
        using (var game = Registered())
        {
            // The new player is still in the tutorial: the starter shop is already open and its
            // own button is absent.
            Assert.Null(GameSession.Find("Starter Shops Button"));
            Buy(game, "starter_hat", "Starter");
            Message(game, "buy-item");
            Answer(game, "Positive Button");
            Message(game, "purchase-completed");
            // A new player holds 1000 Yonies, the balance left untouched in the coin pack test, so
            // the hat cost 100.
            Assert.Equal(900, Toolbox.game.playerData.myYonies);
            Assert.True(Toolbox.game.playerData.itemList.Contains("starter_hat"));
            // Going to the practice table and closing the store follow the purchase without
            // another click.
            game.RunUntil(() => Toolbox.scene.currentLocation.location == Location.GameTable && GameSession.Find("Store Main") == null, what: "the practice table");
        }
    }

    [Fact]
    public void AGuestIsAskedToLogInInsteadOfShopping()
    {
        using (var game = new GameSession())
        {
            game.RunUntil(() => LoginController.instance != null && LoginController.instance.mainPanel.group.alpha == 1f, what: "the login panel");
            game.Click("Guest Button");
            Shown(game, "City Exit");
            game.Click("City Exit");
            Shown(game, "Shop Button");
            game.Click("Shop Button");
            Message(game, "guest-store");
            Answer(game, "Negative Button"); // "stay-as-guest"
            // Choosing to stay as a guest opens no store.
            Assert.Null(GameSession.Find("Global Store"));
            // The shop counter in the location is a second way in; it too asks the guest to log
            // in, and the store behind the box stays at alpha 0.
            game.Click("ShayGary");
            Shown(game, "Shop Counter");
            game.Click("Shop Counter");
            Message(game, "guest-store");
            Assert.Equal(0f, GameSession.Find("Store Main").GetComponent<CanvasGroup>().alpha);
        }
    }

    [Fact]
    public void AShopListsItsItemsByPriceAndACardDesignIsBoughtWithYonies()
    {
        using (var game = Registered())
        {
            OpenShop(game, "Cards", "red");
            Transform items = GameSession.Find("Cards Items").transform;
            // After a first child named Cards Item, the items are in ascending price order, with
            // gold the dearest at 2000; red is owned from the start.
            string[] order = { "Cards Item", "Item red", "Item blue", "Item green", "Item black", "Item gold" };
            for (int i = 0; i < order.Length; i++) Assert.Equal(order[i], items.GetChild(i).name);
            Assert.True(GameSession.Find("Item red").transform.Find("Owned").gameObject.activeSelf);

            game.Click("Item gold");
            game.Run(1);
            // 2000 is more than the 1000 held, so the buy is refused with the out-of-yonis box,
            // closed by its single button.
            Assert.Equal("2000 Y", GameSession.Find("Cards Detail Price").GetComponent<Text>().text);
            game.Click("Cards Buy Button");
            Message(game, "out-of-yonis");
            Answer(game, "Ambiguous Button");

            Buy(game, "blue", "Cards");
            Message(game, "buy-item");
            Answer(game, "Positive Button");
            Message(game, "purchase-completed");
            // 1000 less the price of blue leaves 700, so blue cost 300.
            Assert.Equal(700, Toolbox.game.playerData.myYonies);
            // The Owned mark is checked after two more steps, and the completed box still open is
            // closed afterwards.
            game.Run(2);
            Assert.True(GameSession.Find("Item blue").transform.Find("Owned").gameObject.activeSelf);
            Answer(game, "Ambiguous Button");

            // An owned item is refused, whatever the button's state.
            game.Click("Item red");
            // BuyButtonClicked is called directly, past the button, so the refusal of an owned
            // item has to come from the controller itself.
            GameSession.Find("Cards Store").GetComponent<Com.SelteTro.Loaded8s.Store.StoreController>().BuyButtonClicked();
            Message(game, "cant-buy");
            Answer(game, "Ambiguous Button");

            // A shop of one item opens with that item selected.
            Toolbox.game.storeItemsData.RemoveAll(d => d.type == 7 && d.id != "jp_shades");
            OpenShop(game, "Juice Points", "jp_shades");
            Assert.Equal("jp shades", GameSession.Find("Juice Points Detail Title").GetComponent<Text>().text);
        }
    }

    [Fact]
    public void JuicePointsBuyFromLevelFifteenOnAndAnOwnedAvatarIsSelected()
    {
        using (var game = Registered())
        {
            OpenShop(game, "Avatars", "a1m");
            // The avatar shop opens on the male avatars; a1f appears only after the Female Button,
            // which removes a1m.
            Assert.Null(GameSession.Find("Item a1f"));
            game.Click("Female Button");
            game.Run(2);
            Assert.Null(GameSession.Find("Item a1m"));
            Buy(game, "a2f", "Avatars");
            // At the new player's level, buying with juice points is refused outright.
            Message(game, "buy-with-jp");
            Answer(game, "Ambiguous Button");

            Toolbox.game.playerData.level = 15;
            game.Click("Avatars Buy Button");
            // At level 15 the refusal changes to out-of-jp, since the player has no juice points
            // yet.
            Message(game, "out-of-jp");
            Answer(game, "Ambiguous Button");

            bool granted = false;
            // BuyItem("jp25") grants the points through the network, and ALL_FINE marks success.
            Toolbox.network.BuyItem("jp25", res => granted = res.error == ErrorType.ALL_FINE);
            game.RunUntil(() => granted, what: "the 25 JP");
            Toolbox.game.playerData.level = 15;
            game.Click("Avatars Buy Button");
            Answer(game, "Positive Button");
            Message(game, "purchase-completed");
            // 25 JP less the avatar's price leaves 5, so a2f cost 20, and buying it also selects
            // it.
            Assert.Equal(5, Toolbox.game.playerData.juicePoints);
            Assert.Equal("a2f", Toolbox.game.playerData.avatar);
            Answer(game, "Ambiguous Button");

            // Selecting an owned avatar costs nothing: it becomes the avatar and the JP stay at 5.
            game.Click("Item a1f");
            game.Run(1);
            game.Click("Avatars Select Button");
            Message(game, "purchase-completed");
            Assert.Equal("a1f", Toolbox.game.playerData.avatar);
            Assert.Equal(5, Toolbox.game.playerData.juicePoints);
        }
    }

    [Fact]
    public void ACoinPackIsNotCreditedUnpaidNorForAReceiptTheServerDidNotIssue()
    {
        using (var game = Registered())
        {
            OpenShop(game, "Yonis", "standard_400");
            // Without payment, the pack fails and nothing is credited.
            Buy(game, "standard_1000", "Yonis");
            Message(game, "purchase-failed");
            Answer(game, "Ambiguous Button");

            TextWriter console = Console.Out;
            var log = new StringWriter();
            // testPaid is static, so it is reset in finally together with the console, even if the
            // wait fails.
            StandardPurchasingModule.testPaid = true;
            try
            {
                Console.SetOut(log);
                game.Click("Yonis Buy Button");
                Message(game, "purchase-failed");
            }
            finally
            {
                StandardPurchasingModule.testPaid = false;
                Console.SetOut(console);
            }
            // The log shows the receipt went to VerifyReceipt; that check fails and the balance
            // stays at 1000.
            Assert.Contains("VerifyReceipt", log.ToString());
            Assert.Equal(1000, Toolbox.game.playerData.myYonies);
        }
    }
}
