/// <summary>
/// String constants for analytics event names and for the parameter keys sent with them, each
/// spelled with an fb_ prefix. They are const fields, so C# compiles their values into every
/// caller, and changing one requires rebuilding the code that uses it.
/// </summary>
public static class FBEventName
{
    public const string ClickShareItem = "fb_click_share_item";
    public const string ClickShareBunnywith = "fb_click_share_bunnywith";
    public const string ClickShareScreenshot = "fb_click_share_screenshot";
    public const string BuyFeetItem = "fb_buy_feet_item";
    public const string BuyHeartSpeedup = "fb_buy_heart_speedup";
    public const string DiscoverBunnywith = "fb_new_bunnywith";
    public const string UnlockRoom = "fb_unlock_room";
    public const string ReviveBunnywith = "fb_revive_bunnywith";
    public const string BuyBunnywith = "fb_buy_bunnywith";
    public const string FinishTutorial = "fb_finish_tutorial";
    public const string FinishTutorialStep = "fb_finish_tutorial_step";
    public const string SkipTutorial = "fb_skip_tutorial";
    public const string QuitAppOnTutorial = "fb_quit_app_on_tutorial";
}

/// <summary>
/// Key names for values attached to the events in FBEventName.
/// </summary>
public static class FBEventParameterName
{
    public const string Bunnywith = "fb_bunnywith";
    public const string Room = "fb_room_name";
    public const string Feet = "fb_feet";
    public const string Item = "fb_item";
    public const string TutorialStep = "fb_tutorial_step";
}
