/*
 * Reports whether a type is tBase itself or derives from it.
 */
namespace DG.Tweening
{
    public static class DOTweenAnimationExtensions 
    {
        public static bool IsSameOrSubclassOf( this System.Type t, System.Type tBase )
        {
            return t.IsSubclassOf( tBase ) || t == tBase;
        }
    }
}
