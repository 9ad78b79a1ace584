// A small replacement for Nemerle's runtime library, which no registry here serves: only the
// members that the scripts call.
using System;

namespace Nemerle.Core {
  public class AssertionException : Exception {
    public AssertionException(string file, int line, string condition, string message)
      : base(file + ":" + line + ": assertion failed: " + condition + (message == "" ? "" : ": " + message)) {
    }
  }

  public class MatchFailureException : Exception {
  }
}

namespace Nemerle.Builtins {
  public abstract class FunctionVoid<T> {
    public abstract void apply_void(T arg);
  }
}
