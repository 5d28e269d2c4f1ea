using Core.Services;

/// <summary>
/// Пустые аргументы для View.
/// </summary>
public class EmptyViewArgs : IViewArgs
{
}
