/// <summary>
/// Comments that ThrowCommentHandler can throw on screen.
/// </summary>
public enum ThrowComment
{
    Perfect
}
