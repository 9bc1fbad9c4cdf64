/// <summary>
/// Fourteen matchmaking stages, Idle (0) to NoConnection (13), covering policy loading,
/// disconnects, room search, room creation, joining and play.
/// </summary>
public enum MatchmakingState
{
  Idle,
  LoadingPolicies,
  WaitingForDisconnect,
  WaitingForDisconnectThenReconnect,
  DisconnectedSuspended,
  WaitingForRoomList,
  LookingForMatchmakingRoom,
  CreatingMatchmakingRoom,
  JoiningMatchmakingRoom,
  InMatchmakingRoom,
  PreparingToCreateGameRoom,
  PreparingToJoinGameRoom,
  InGameRoom,
  NoConnection
}
