using System;

using UnityEngine;

/// <summary>
/// Определение кнопки контента диалога
/// </summary>
public struct UIContentButton
{
	#region Types

	/// <summary>
	/// Тип кнопки контента диалога
	/// </summary>
	public enum ButtonType
	{
		/// <summary>
		/// Нейтральная кнопка, обычно "Закрыть" или "Нет"
		/// </summary>
		Neutral,

		/// <summary>
		/// Круглая нейтральная кнопка, обычно - перелистывание влево
		/// </summary>
		NeutralRadial,

		/// <summary>
		/// Кнопка подтверждения - "Принять", "Да", "Соглашаться"
		/// </summary>
		Positive,

		/// <summary>
		/// Круглая кнопка подтверждения - перелистывание вправо
		/// </summary>
		PositiveRadial,

		/// <summary>
		/// Акцентная кнопка - "Хочу", "Купить"
		/// </summary>
		Attention,

		/// <summary>
		/// Круглая акцентная кнопка упраления музыкой - пауза, воспроизведение
		/// </summary>
		AttentionRadial,

		/// <summary>
		/// Отключённая кнопка
		/// </summary>
		Disabled,

		/// <summary>
		/// Круглая отключённая кнопка упраления музыкой
		/// </summary>
		DisabledRadial,

		/// <summary>
		/// Золотой кнопка - "Хочу", "Купить"
		/// </summary>
		Golden,

		/// <summary>
		/// Круглая золотой кнопка упраления музыкой - пауза, воспроизведение
		/// </summary>
		GoldenRadial,
	}

	#endregion Types

	#region Variables

	/// <summary>
	/// Тип старого дизайна кнопки
	/// </summary>
	public UIContentButton.ButtonType Type;

	/// <summary>
	/// Текст кнопки
	/// </summary>
	public string	Text;

	/// <summary>
	/// Делегат обработки нажатия
	/// </summary>
	public Action	Delegate;

	/// <summary>
	/// Кнопка, активизирующая клик по зарегистрированному делегату
	/// </summary>
	public KeyCode	HotKey;

	/// <summary>
	/// Отключение дефолтного поведения кнопок при нажатии на кнопку в окне
	/// (закрытие окна)
	/// </summary>
	public bool		DontCloseOnPress;

	#endregion Variables

	#region Methods

	/// <summary>
	/// Get rect for content button with specified area
	/// </summary>
	/// <returns>Rect of button.</returns>
	/// <param name="_Area">Button area.</param>
	public static Rect GetButtonRect(Rect _Area)
	{
		// Insets the area by 15 on the left and right and 10 on the top and bottom; for example, a
		// 200x60 area gives a 170x40 button.
		return new RectOffset(15, 15, 10, 10).Remove(_Area);
	}

	#endregion Methods
}
