// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi): never signed in; records achievement reports.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform
    {
    }
}
