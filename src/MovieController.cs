/*
 * Plays bundled full-screen movies: the turtle movie can be cancelled by input, the intro shows no
 * controls, and each callback runs right after the play call returns.
 */
using UnityEngine;

public class MovieController {

    public static void RunTurtleMovie(System.Action callback = null)
    {
        Handheld.PlayFullScreenMovie("turtle.mp4", Color.black, FullScreenMovieControlMode.CancelOnInput);        
        if (callback != null)
            callback();
    }

    public static void RunIntroMovie(System.Action callback)
    {
        Handheld.PlayFullScreenMovie("intro.mp4", Color.black, FullScreenMovieControlMode.Hidden);
        if (callback != null)
            callback();

    }

}
