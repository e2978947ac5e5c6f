using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.Core;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    internal static class GameGroupTypeExtensions
    {
        public static GameGroups ToGameGroups(this GameGroupType group)
        {
            switch(group)
            {
                case GameGroupType.Favorite:
                    return GameGroups.Favorite;
                case GameGroupType.Normal:
                    return GameGroups.Normal;
                case GameGroupType.Deleted:
                    return GameGroups.Deleted;
                default:
                    return GameGroups.Normal;
            }
        }
    }

}
