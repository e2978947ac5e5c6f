/*
 * Turns user profiles into Profile records tagged Init or Changed, keeps them in a list, and
 * writes the list to Profile.avro under Directory when SerializeAvroDataToFileAync runs.
 */
using Ixtelin.Evnelia.Model.BigData;
using Ixtelin.Evnelia.Model.BigData.Interfaces;
using Ixtelin.Evnelia.Model.SSO;
using Ixtelin.Evnelia.Model.Settings;
using Ixtelin.Evnelia.Model.System;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Ixtelin.Evnelia.Services.BigData.Modules
{
    class ProfileDetectModule : BaseDetectModule, IProfileDetectModule, IDetectModule
    {
        private const string AvroDataFileName = "Profile.avro";
        private IList<Profile> _profiles = new List<Profile>();
        /// <summary>
        /// Static, so it is built once and shared by all instances; this English list supplies the
        /// long country names.
        /// </summary>
        private static CountryList CountryList = new CountryList(LanguageType.en);

        public override Task SerializeAvroDataToFileAync()
        {
            string path = Path.Combine(base.Directory, AvroDataFileName);
            // Nothing is written while no profile has been recorded.
            if (_profiles.Count == 0)
            {
                return Task.FromResult<object>(null);
            }
            return base.dcsService.SerializeAvroDataToFileAync(_profiles, DCSService.Metas, path);
        }

        public void Init(UserProfile profile)
        {
            Profile p = GetProfile(profile);
            p.ActionType = ProfileActionTypes.Init;
            _profiles.Add(p);
        }

        public void Change(UserProfile profile)
        {
            Profile p = GetProfile(profile);
            p.ActionType = ProfileActionTypes.Changed;
            _profiles.Add(p);
        }

        private Profile GetProfile(UserProfile profile)
        {
            // profile.Country is compared with each ShortName ignoring case. A match stores that
            // entry's LongName, and an unmatched value is stored exactly as entered.
            Country country = CountryList.Countries.FirstOrDefault((Country p) => p.ShortName.ToLower() == profile.Country.ToLower());
            // BirthDay joins year, month and day with hyphens using their default text, so 1990, 3
            // and 7 give 1990-3-7. Any gender other than Female is stored as Male.
            return new Profile
            {
                NickName = profile.Nickname,
                FirstName = profile.FirstName,
                LastName = profile.LastName,
                AboutMe = profile.AboutMe,
                Age = profile.Age,
                BirthDay = $"{profile.BirthYear}-{profile.BirthMonth}-{profile.BirthDay}",
                City = profile.City,
                Country = ((country != null) ? country.LongName : profile.Country),
                Gender = ((profile.Gender != UserGender.Female) ? Genders.Male : Genders.Female),
                Language = profile.Language.ToString(),
                Timestamp = DCSFormater.GetUtcNow()
            };
        }
    }
}
