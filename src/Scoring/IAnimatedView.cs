using System.Threading;
using System.Threading.Tasks;

namespace BeastBreaker.Scoring
{
    /// <summary>
    /// A part of the scoring screen that reveals itself with an animation, which Skip jumps to the
    /// end of.
    /// </summary>
    public interface IAnimatedView
    {
        Task Show(CancellationToken cancellationToken);

        void Skip();
    }
}
