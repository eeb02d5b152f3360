/*
 * Checks the JSON layer three ways: the MiniJSON reader's raw output types, a round trip of a
 * nested object graph through Serializer by field and property name, and TournamentResponse.Parse
 * filling typed fields from the reader's dictionaries. Each test stands alone. The thread culture
 * is changed only around the Serialize call and is put back in a finally block.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using Com.SelteTro.Loaded8s;
using Serialization;
using Serialization.MiniJSON;
using Xunit;

public class SerializationTests
{
    /// <summary>
    /// Enums are expected to be written by name: the suit is checked as the text "Hearts", not as
    /// its number.
    /// </summary>
    enum Suit { Clubs, Hearts }

    class Card
    {
        public string name;
        public Suit suit;
    }

    /// <summary>
    /// Hand holds one member of each kind the serializer must handle: a long beyond int range, a
    /// float, a bool, an array and a list, a nested object, dictionaries keyed by string and by
    /// int, a string with escapes, a char and an auto-property.
    /// </summary>
    class Hand
    {
        public long id;
        public float stake;
        public bool open;
        public Card[] cards;
        public List<int> piles;
        public Card top;
        public Dictionary<string, Suit> trumps;
        public string note;
        public char mark;
        public Dictionary<int, string> seats;
        public string Dealer { get; set; }
    }

    [Fact]
    public void MiniJsonReadsObjectsArraysNumbersStringsAndNesting()
    {
        // Integers come back as long (1L), numbers with a fraction or exponent as double (1e2
        // becomes 100.0), and JSON null as a null entry, so the expected list uses those exact
        // boxed types for Assert.Equal to match.
        var read = (Dictionary<string, object>)Json.Deserialize(
            "{ \"list\": [1, -2.5, 1e2, true, null], \"text\": \"a\\\"b\\\\c\\n\\u0041\", \"inner\": {\"deep\": {}} }");
        Assert.Equal(new List<object> { 1L, -2.5, 100.0, true, null }, (List<object>)read["list"]);
        Assert.Equal("a\"b\\c\nA", read["text"]);
        Assert.Empty((Dictionary<string, object>)((Dictionary<string, object>)read["inner"])["deep"]);
        // A trailing comma fails the whole parse, and Deserialize returns null instead of
        // throwing.
        Assert.Null(Json.Deserialize("[1, 2,]"));
    }

    [Fact]
    public void ObjectsGoToJsonAndBackByFieldName()
    {
        // 9000000000 is above int.MaxValue (2147483647), so id survives only if it is written and
        // read as a 64-bit integer; the second card has no name, and that null must come back as
        // null.
        var hand = new Hand
        {
            id = 9000000000L, stake = 2.5f, open = true,
            cards = new[] { new Card { name = "KH", suit = Suit.Hearts }, new Card { suit = Suit.Clubs } },
            piles = new List<int> { 3, 1 },
            top = new Card { name = "2C", suit = Suit.Clubs },
            trumps = new Dictionary<string, Suit> { { "first", Suit.Hearts } },
            note = "say \"hi\"\\\n", mark = 'x',
            seats = new Dictionary<int, string> { { 3, "north" }, { 7, "south" } },
            Dealer = "Ann"
        };
        // Written where a comma is the decimal separator: JSON numbers keep their point.
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // Under de-DE, 2.5f formatted with the current culture would read "2,5" and break the
        // JSON; reading stake back as 2.5f checks that the number was written with a point.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        string json;
        // The finally restores the culture even if Serialize throws, so nothing after this runs
        // under de-DE.
        try { json = Serializer.Serialize(hand); }
        finally { Thread.CurrentThread.CurrentCulture = culture; }
        // The exact text ties the test to the writer's format of a colon followed by one space.
        Assert.Contains("\"suit\": \"Hearts\"", json);
        // A char is written as a one-character JSON string, not as its character code.
        Assert.Equal("x", ((Dictionary<string, object>)Json.Deserialize(json))["mark"]);

        // Deserialize takes the target type and maps keys back to fields and to the Dealer
        // property by name, turning the suit names back into Suit values.
        var back = (Hand)Serializer.Deserialize(typeof(Hand), json);
        Assert.Equal(9000000000L, back.id);
        Assert.Equal(2.5f, back.stake);
        Assert.True(back.open);
        Assert.Equal(new[] { "KH", null }, new[] { back.cards[0].name, back.cards[1].name });
        Assert.Equal(Suit.Hearts, back.cards[0].suit);
        Assert.Equal(new List<int> { 3, 1 }, back.piles);
        Assert.Equal("2C", back.top.name);
        Assert.Equal(Suit.Hearts, back.trumps["first"]);
        Assert.Equal("say \"hi\"\\\n", back.note);
        // The int keys 3 and 7 become JSON object keys, which are strings, and must be parsed back
        // to int.
        Assert.Equal(new Dictionary<int, string> { { 3, "north" }, { 7, "south" } }, back.seats);
        Assert.Equal("Ann", back.Dealer);
    }

    [Fact]
    public void NetworkRepliesFillTheirFieldsFromWholeAndFractionalNumbers()
    {
        // Parse takes the object tree from Json.Deserialize, not raw text, and must convert nested
        // dictionaries and lists into the typed PhasedActiveTeams and Teams collections.
        var reply = new TournamentResponse();
        reply.Parse(Json.Deserialize("{ \"TournamentId\": \"t1\", \"CurrentPhase\": 2, \"CountdownEnd\": 3600, "
            + "\"ActiveTeams\": [4, 7], \"PhasedActiveTeams\": { \"1\": [4] }, "
            + "\"Teams\": { \"4\": { \"BracketIndex\": 1, \"Phases\": { \"1\": 3 } } }, \"City\": \"Miami\" }"));
        Assert.Equal("t1", reply.TournamentId);
        Assert.Equal(2, reply.CurrentPhase);
        // CountdownEnd is a float filled here from the long 3600 and below from the double 12.5,
        // so both number kinds the reader produces must convert.
        Assert.Equal(3600f, reply.CountdownEnd);
        Assert.Equal(new[] { 4, 7 }, reply.ActiveTeams);
        Assert.Equal(new[] { 4 }, reply.PhasedActiveTeams["1"]);
        Assert.Equal(3, reply.Teams["4"].Phases["1"]);
        Assert.Equal(City.Miami, reply.City);

        // This second Parse reuses the same instance with only two keys; the asserts check that
        // those two fields are overwritten.
        reply.Parse(Json.Deserialize("{ \"CountdownEnd\": 12.5, \"City\": 3 }"));
        Assert.Equal(12.5f, reply.CountdownEnd);
        // A number is no enum name: the enum's zero value.
        Assert.Equal(City.None, reply.City);
    }
}
