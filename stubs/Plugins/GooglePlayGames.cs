// Stand-in for Google Play Games (GooglePlayGames): the game names the namespace and calls nothing in it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
    }
}
