/// <summary>
/// 게임 전체에서 쓰는 설정 값들.
/// </summary>
public enum GameMode { release, test, screenshot }

public enum InterstitialMode { none, onStart }

public enum VideoEnds { notPlayed, completed }

public enum TargetAge { all, age12 }

public enum BannerMode { Empty, Smart, Banner, AdaptiveBanner }

public enum BannerPosition { top, bottom }

public enum LoadingMode { loadingStart, loadingPlay, play }

public enum GameType { dinosaur, girl, kids }

public enum ConnectionStatus { notConnected, connected }
