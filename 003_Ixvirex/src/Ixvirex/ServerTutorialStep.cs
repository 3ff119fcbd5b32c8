/*
 * Server tutorial milestones, from None at 0 up to TutorialCompleted at 4.
 */
namespace Ixvirex {
    public enum ServerTutorialStep { 
        None,
        GameTutorialCompleted,
		SetNameCompleted,
		MultiPlayCompleted,
		TutorialCompleted,
	} 
}
