// Stand-in for the maker's VR store client library (Ixtelin.VR): the pages, regions, rates, device types, reviews and
// comments the store answers with (the members the program reads).
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Ixtelin.VR
{
    public class ProductsPage
    {
        public List<Product> Products { get; set; }
        public int Total { get; set; }
    }

    public class DevicesPage
    {
        public List<Device> Devices { get; set; }
        public int Total { get; set; }
    }

    public class DeviceTypesPage
    {
        public List<DeviceType> DeviceTypes { get; set; }
    }

    public class CommentsPage
    {
        public List<Comment> Comments { get; set; }
        public int Total { get; set; }
    }

    public class DeviceType
    {
        public int ID { get; set; }
        public string Name { get; set; }
        /// <summary>The name by language code.</summary>
        public Dictionary<string, string> Languages { get; set; }
    }

    public class Region
    {
        public string Name { get; set; }
        public RegionStatuses Status { get; set; }
        public List<string> SupportedCountries { get; set; }
    }

    /// <summary>What one unit of Currency is worth in each other currency.</summary>
    public class ExchangeRate
    {
        public string Currency { get; set; }
        public List<Exchange> Exchanges { get; set; }
    }

    public class Exchange
    {
        public string Currency { get; set; }
        public double Rate { get; set; }
    }

    public class User
    {
        public string Account { get; set; }
        public string NickName { get; set; }
        public string Avatar { get; set; }
    }

    public class Comment
    {
        public int ID { get; set; }
        public User User { get; set; }
        public string Content { get; set; }
    }

    /// <summary>A review; the signed-in user's report and approval and the counts change as the user acts.</summary>
    public class Review : INotifyPropertyChanged
    {
        private ReportStatuses _report;
        private ApprovalStatuses _approval;
        private int _approvalsCount;
        private int _disapprovalsCount;

        public event PropertyChangedEventHandler PropertyChanged;

        public int ID { get; set; }
        public User User { get; set; }
        public string Content { get; set; }
        public int CommentsCount { get; set; }
        public ReportStatuses Report { get { return _report; } set { _report = value; Raise(); } }
        public ApprovalStatuses Approval { get { return _approval; } set { _approval = value; Raise(); } }
        public int ApprovalsCount { get { return _approvalsCount; } set { _approvalsCount = value; Raise(); } }
        public int DisapprovalsCount { get { return _disapprovalsCount; } set { _disapprovalsCount = value; Raise(); } }

        private void Raise([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
