/// <summary>
/// Вью анимированной кнопки.
/// </summary>
public class AnimatedButtonView : AnimatedButtonView<EmptyViewArgs>
{
}
