using Zenject;

/// <summary>
/// Fired by the main menu when the player switches between story and hardcore mode; carries
/// whether hardcore is now on.
/// </summary>
public class HardcoreModeChangedSignal : Signal<bool, HardcoreModeChangedSignal> { }

/// <summary>
/// Fired by GameTurnManager once every enemy has finished its turn after the player's.
/// </summary>
public class TurnChangedSignal : Signal<TurnChangedSignal> { }

/// <summary>
/// Fired by the player when it dies.
/// </summary>
public class PlayerDieSignal : Signal<PlayerDieSignal> { }

/// <summary>
/// Fired by the player when it has finished running its waypoints; the enemies' turn starts.
/// </summary>
public class PlayerEndTurnSignal : Signal<PlayerEndTurnSignal> { }

/// <summary>
/// Fired when the player stops inside an end-of-stage trigger.
/// </summary>
public class PlayerStopsAtEndTriggerSignal : Signal<PlayerStopsAtEndTriggerSignal> { }

/// <summary>
/// Fired by the player for each enemy it kills; carries the killed entity.
/// </summary>
public class PlayerKillsSignal : Signal<IEntity, PlayerKillsSignal> { }

/// <summary>
/// Fired by the player when one run of its waypoints kills two enemies.
/// </summary>
public class DoubleKillSignal : Signal<DoubleKillSignal> { }
