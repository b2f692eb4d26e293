// Stand-in for DOTween Pro's DOTweenAnimation component (DG.Tweening): its tween is set in the editor, which is not here, so it has no data and completes at once.
using UnityEngine;
using UnityEngine.Events;

namespace DG.Tweening.Core
{
    public abstract class ABSAnimationComponent : MonoBehaviour
    {
        // Listeners added by a host stand for the editor-set completion; they run as soon as the animation plays.
        public UnityEvent onComplete = new UnityEvent();

        public virtual void DOPlay()
        {
            onComplete.Invoke();
        }

        public virtual void DOPause()
        {
        }

        public virtual void DORewind()
        {
        }

        public virtual void DORestart(bool fromHere = false)
        {
            onComplete.Invoke();
        }
    }
}

namespace DG.Tweening
{
    public class DOTweenAnimation : DG.Tweening.Core.ABSAnimationComponent
    {
    }
}
