/*
 * Onboarding feature actions: Open, GoThrough and Skip.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum OnboardingFeatureActionTypes
	{
		Open,
		GoThrough,
		Skip
	}
}
