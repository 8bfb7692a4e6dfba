// Namespaces that files only import (using); an empty declaration is enough for the using to compile.
namespace XGame { }
namespace Common { }
namespace SocketClient { }
namespace XSocket.MessageDefine { }
namespace XModule.Log4Unity { }
namespace XEditor { }
namespace XEditorDB { }
