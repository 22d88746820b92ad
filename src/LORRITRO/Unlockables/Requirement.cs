/*
 * Declares a Check-based requirement interface and two comparison enums whose members run in
 * opposite orders.
 */
namespace LORRITRO.Unlockables {
    public interface IRequirement {
        bool Check();
    }

    public enum Op {
        GreaterEqual, Equal, LessEqual
    }

    public enum RequirementOperator {
        LessEquals, Equals, GreaterEquals
    }
}
