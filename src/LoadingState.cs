/// <summary>
/// Phases of a loading transition, ending with End.
/// </summary>
public enum LoadingState {
    FadeToBlack,
    FadeToLoadingMenu,
    End
}
