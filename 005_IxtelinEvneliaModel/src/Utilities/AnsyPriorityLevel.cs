/*
 * Priority levels numbered 0 (AnsyLevel_Low) to 4 (AnsyLevel_GameRunning) in declaration order.
 */
namespace Ixtelin.Evnelia.Model.Utilities
{
    public enum AnsyPriorityLevel
    {
        AnsyLevel_Low, 
        AnsyLevel_Normal, 
        AnsyLevel_Medium, 
        AnsyLevel_High,
        AnsyLevel_GameRunning
    } 
}
