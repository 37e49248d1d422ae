namespace BradaVel.Backend.Realtime;

/// <summary>
/// An <see cref="IChangeNotifier"/> that never reports changes.
/// </summary>
public sealed class NoChangeNotifier : IChangeNotifier {
  /// <summary>
  /// Handlers are dropped, so subscribing holds no references and nothing is ever raised.
  /// </summary>
  public event EventHandler<string>? Changed {
    add { }
    remove { }
  }

  public Task StartAsync(string userId, CancellationToken cancellation = default) =>
    Task.CompletedTask;

  public Task StopAsync() => Task.CompletedTask;
}
