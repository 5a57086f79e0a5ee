/*
 * Ends a challenge run from a NodeCanvas graph by registering end-run menu title and subtitle
 * text, then setting the challenge to the configured status.
 */
using NodeCanvas.Framework;
using ParadoxNotion.Design;
using UnityEngine;

[Category("Challenge"), Name("Challenge Status")]
public class ChallengeStatusTask : ActionTask, ITransitionCardTask {
    [SerializeField, HideInInspector]
    public Challenge.StatusType m_statusType = Challenge.StatusType.Success;
    
    [SerializeField, HideInInspector]
    public StringLink m_failureTitle = new StringLink();
  
    [SerializeField, HideInInspector]
    public StringLink m_failureSubtitle = new StringLink();
  
    protected override string info => "Challenge Status: " + m_statusType;

    public Challenge.StatusType StatusType => m_statusType;

    /// <summary>
    /// This is null when the owning system does not implement IStringLibraryOwner, and that null
    /// then goes into both library fields of the context.
    /// </summary>
    StringLibrary StringLibrary => (ownerSystem as IStringLibraryOwner)?.StringLibrary;

    protected override void OnExecute() {
        var lib = StringLibrary;
        // Title and subtitle resolve through the same library, and both are supplied for every
        // status type, Success included.
        EndRunMenu.Context context = new EndRunMenu.Context {
            TitleText = m_failureTitle,
            TitleStringLib = lib,
            SubtitleText = m_failureSubtitle,
            SubtitleStringLib = lib,
        };

        Challenge challenge = Challenge.Instance;

        challenge.AddEndRunContext(PlayerEndRunType.Challenge, context);
        challenge.SetStatus(m_statusType);
        EndAction();
    }
}
