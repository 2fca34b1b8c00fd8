/*
 * Holds one value and invokes onValueChange after each assignment that changes it.
 */
using System.Collections.Generic;

public class ObservedValue<T> {
	private T _currentValue;
	public System.Action onValueChange;

	public ObservedValue(T initialValue){
		_currentValue = initialValue;
	}

	public T Value {
		get {
			return _currentValue;
		}
		set {
			// Compared with the type's default comparer, so an equal assignment neither stores nor
			// notifies.
			if (!EqualityComparer<T>.Default.Equals (_currentValue, value)) {
				_currentValue = value;
				if (onValueChange != null) {
					onValueChange ();
				}
			}
		}
	}
}
