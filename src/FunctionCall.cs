// delegate is pretty simple - specifies a function return type & list of parameters.
// can be assigned to any suitable function - return value and parameters match.
// https://msdn.microsoft.com/en-us/library/900fyy8e.aspx
// Now with extra magic multicast delegates - one delegate variable can store multiple references to assigned functions.
// https://msdn.microsoft.com/en-us/library/ms173175.aspx
// feature creep...
// can even declare delegates inside classes :O
// http://stackoverflow.com/questions/2607203/how-to-declare-a-delegate-inside-a-class
// Why are UI delegates called OnClick instead of being called something tie nd into the chain of event?
// http://www.unity3dstudent.com/2010/10/getting-started-with-ngui-layouts-events-and-clicks/

public delegate void FunctionCall();
