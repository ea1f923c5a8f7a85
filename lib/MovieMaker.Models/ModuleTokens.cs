namespace MovieMaker.Models
{
    // Messenger tokens of the element panels: the panel's view model sends the pressed materials
    // (List<MaterialModel>) and its view starts the drag with them.

    public enum AnimationMsgTokenType
    {
        Animation_Token_MouseMove
    }

    public enum EffectMsgTokenType
    {
        Effect_Token_MouseMove
    }

    public enum MediaMsgTokenType
    {
        Media_Token_MouseMove
    }

    public enum TransitionMsgType
    {
        Transition_Token_MouseMove
    }
}
