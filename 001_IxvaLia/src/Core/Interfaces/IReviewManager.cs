/*
 * Single-call hook asking the platform to prompt the user for an app review.
 */
namespace IxvaLia.Core.Interfaces {
    public interface IReviewManager {
        void AskForReview();
    }
}
