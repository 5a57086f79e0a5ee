// Stand-in for GoEaseType (GoKit tween library): the easing curves the callers name, plus Linear,
// the curve of a config without setEaseType. ElasticPunch is the game's own addition.
public enum GoEaseType
{
    Linear,
    SineInOut,
    QuadIn,
    QuadOut,
    QuadInOut,
    CircOut,
    ExpoOut,
    BackOut,
    Punch,
    ElasticPunch
}
