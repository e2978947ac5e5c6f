/*
 * Gender values with two members, Male and Female.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum Genders
	{
		Male,
		Female
	}
}
