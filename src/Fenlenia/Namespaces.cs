// 框架中仅被引用、暂无类型的命名空间
namespace Fenlenia.Base
{
}

namespace Fenlenia.EventCenter
{
}

namespace Fenlenia.Tools.UI
{
}
