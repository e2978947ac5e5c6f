/*
 * Plain data classes describing a drive's about resource. AboutMode holds the user, two byte quota
 * counts, and lists of import formats, role info, features and upload size limits, each built from
 * the smaller classes below. None of them has logic, and values arrive only through their public
 * setters.
 */
namespace Ixtelin.CloudDrive.GoogleDrive.Modes
{
    using System.Collections.Generic;

    /// <summary>
    /// The drive's about resource: the user and the quota (bytes).
    /// </summary>
    public class AboutMode
    {
        public AboutUser user { get; set; }

        /// <summary>
        /// Total and used quota are both longs in bytes, so the remaining amount is quotaBytesTotal
        /// minus quotaBytesUsed; for example, 15000000000 minus 4000000000 gives 11000000000.
        /// </summary>
        public long quotaBytesTotal { get; set; }

        public long quotaBytesUsed { get; set; }

        /// <summary>
        /// No constructor initialises these lists, so each stays null until assigned.
        /// </summary>
        public List<AboutImportFormats> importFormats { get; set; }

        public List<AboutRoleInfo> additionalRoleInfo { get; set; }

        public List<AboutFeatures> features { get; set; }

        public List<AboutMaxUploadSizes> maxUploadSizes { get; set; }
    }

    public class AboutUserPicture
    {
        public string url { get; set; }

        /// <summary>
        /// Empty constructors let the object be created with no arguments and then filled through
        /// its setters.
        /// </summary>
        public AboutUserPicture()
        {
        }

    }

    public class AboutUser
    {
        public string kind { get; set; }

        public string displayName { get; set; }

        public AboutUserPicture picture { get; set; }

        public bool isAuthenticatedUser { get; set; }

        public string permissionId { get; set; }

        public AboutUser()
        {

        }
    }

    public class AboutImportFormats
    {
        public string source { get; set; }

        public List<string> targets { get; set; }

        public AboutImportFormats()
        {
        }
    }

    public class AboutRoleInfoRoleSets
    {
        public string primaryRole { get; set; }

        public List<string> additionalRoles { get; set; }

        public AboutRoleInfoRoleSets()
        {
        }
    }

    public class AboutRoleInfo
    {
        public string type { get; set; }

        public List<AboutRoleInfoRoleSets> roleSets { get; set; }

        public AboutRoleInfo()
        {

        }
    }

    public class AboutFeatures
    {
        public string featureName { get; set; }

        public double featureRate { get; set; }

        public AboutFeatures()
        {
        }
    }

    public class AboutMaxUploadSizes
    {
        public string type { get; set; }

        public double size { get; set; }

        public AboutMaxUploadSizes()
        {
        }
    }
}
