/*
 * Categories of sound effects, numbered from 0 in declaration order.
 */
namespace ellerix
{
    //SE
    public enum SEGroup
    {
        UI = 0,

        GIMMICK,

        GODPOWER,

        PLAYER,

        ENV,

        OP,

        ED,
    }
}
