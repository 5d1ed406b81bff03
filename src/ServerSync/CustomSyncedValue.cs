/*
 * Typed view over CustomSyncedValueBase: Value casts the boxed value, and AssignLocalValue writes
 * Value when localIsOwner is set, and otherwise only LocalBaseValue.
 */
using JetBrains.Annotations;

namespace ServerSync;

[PublicAPI]
internal sealed class CustomSyncedValue<T> : CustomSyncedValueBase
{
    public T Value { get => (T)BoxedValue; set => BoxedValue = value; }

    public CustomSyncedValue(ConfigSync configSync, string identifier, T value = default, int priority = 0)
        : base(configSync, identifier, typeof(T), priority)
    {
        Value = value;
    }

    public void AssignLocalValue(T value)
    {
        if (localIsOwner)
        {
            Value = value;
        }
        else
        {
            LocalBaseValue = value;
        }
    }
}
