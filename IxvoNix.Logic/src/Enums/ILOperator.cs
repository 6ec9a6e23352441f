/*
 * Instruction-list operator codes. NOT has the same value as NOP (0), so the two cannot be told
 * apart once stored.
 */
namespace IxvoNix.Logic.Enums
{
    public enum ILOperator
    {
        NOP = 0,
        /// <summary>
        /// Converting 0 back to a name may give either NOT or NOP.
        /// </summary>
        NOT = NOP,

        LD = 1,
        ST = 2,

        AND = 3,
        OR = 4,
        XOR = 5,

        ADD = 6,
        SUB = 7,
        MUL = 8,
        DIV = 9,
        MOD = 10,

        GT = 11,
        GE = 12,
        EQ = 13,
        NE = 14,
        LE = 15,
        LT = 16,

        /// <summary>
        /// No member has the value 17.
        /// </summary>
        JMP = 18,
        CAL = 19,
        RET = 20,

        Bracket = 21,

        S = 22,
        R = 23,

        S1 = 24,
        R1 = 25,

        CLK = 26,
        CU = 27,
        CD = 28,
        PV = 29,
        IN = 30,
        PT = 31,

        SET = 32,
        RST = 33
    }
}
