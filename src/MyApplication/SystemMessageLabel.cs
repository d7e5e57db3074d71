/*
 * Declares a static class whose one private method has an empty body.
 */
using UnityEngine;

namespace MyApplication
{
    public static class SystemMessageLabel
    {
        private static void CollisionCheck()
        {
        }
    }
};
