/*
 * Int-backed enum with INVALID set to -1 and one other named value.
 */
namespace MyApplication.Label
{
    public enum VOICE : int {
        INVALID = -1,
        _1_CLICK = -1679707202,
    }
}
