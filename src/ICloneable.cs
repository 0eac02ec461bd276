/*
 * Adds a typed Clone to System.ICloneable, hiding the object-returning one with new.
 */
using System;

public interface ICloneable<T> : ICloneable {
    new T Clone();
}
