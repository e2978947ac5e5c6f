/*
 * Social networks that content can be shared to: Facebook, YouTube, Twitter.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum SharingSocialNetworks
	{
		Facebook,
		YouTube,
		Twitter
	}
}
