using System;
using Ixtelin.GameStore.Helpers;
using RestSharp.Deserializers;

namespace Ixtelin.GameStore.Models
{
    public enum GameCoverQualities
    {
        Bad = 0,
        Good = 1,
    }

    public enum GameCateories
    {
        All = 0,
        Uncategorized = 1,
        NewAndNoteworthy = 2,
        EditorPicks = 3,
        WhatIsHot = 4,
        HomePageDeal,
        RecommendedForYou = 6,
    }

    public enum GameTypes
    {
        Game = 1,
        OldBundle = 2, 
        Bundle = 3,
    }

    public enum GameStatuses
    { 
        Draft = 1,
        Publish = 2,
        Trash = 3
    }

    public enum HumbleBundleItemTypes
    { 
        Basic = 1,
        Average = 2,
        More = 3
    }

    public enum GameSorts
    {
        Price = 0,
        SavePercentage = 1,
        Title = 2,
        TitleInverse = 3,
        Save = 4,
        PriceInverse = 5,
        AddTimeInverse = 6,
        AddTime = 7,
        Relevance = 8,
    }

    public enum WishSorts
    {
        Title = 3,
        TitleInverse = 4,
    }

    public enum GameGenres
    {
        Action = 1,
        Adventure,
        Strategy,
        RPG,
        Puzzle,
        Racing,
        FPS,
        Simulations,
        Sports,
        MOBA,
        VR,
    }

    public enum GameDistributors
    {
        Steam = 1,
        GOG,
        Origin,
        GreenManGaming,
        Amazon,
        GamersGate,
        GameStop,
        UPlay = 11,
        BattleNet,
        HumbleBundleStore,
        Paradox,
        IndieGala,
        BundleStars,
        Nuuvem,
        GamesRepublic,
        Chronogg,
        PLAYe,
    }

    public enum ExpireTimeTypes
    {
        All = 1,
        ExpiresToday,
        ExpiresTomorrow,
        ExpiresWithinAWeek,
        ExpiresWithinAMonth
    }

    public enum GameTypeSearchOptions
    {
        FullGame = 1,
        DLC = 2,
        Bundle = 3,
        Misc = 5
    }

    public enum GameContentTypes
    { 
        FullGame = 0,
        DLC = 1
    }

    public enum GameDistributorClientTypes
    {
        Steam = 0,
        Origin,
        PlayFire
    }

    public enum GamePlatformSyncOptions
    {
        Wishlist = 1,
        GameList = 2
    }

    public enum ServerStates
    {
        Normal = 1,
        Maintaining = 2,
        Close = 3
    }

    public enum WishlistPrivacy
    {
        Public = 0,
        Private = 1
    }
}
