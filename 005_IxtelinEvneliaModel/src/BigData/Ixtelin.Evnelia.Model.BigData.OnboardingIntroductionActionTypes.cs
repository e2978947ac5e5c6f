/*
 * Onboarding introduction actions, with Close as the only member.
 */
namespace Ixtelin.Evnelia.Model.BigData
{
	public enum OnboardingIntroductionActionTypes
	{
		Close
	}
}
