/*
 * Declares position-based insertion and removal for keyed entries.
 */
namespace Galrador {
  public interface IOrderedDictionary {
    void Insert(int index, object key, object value);
    void RemoveAt(int index);
  }
}
