// Stand-in for two namespaces that src imports but takes no type from: P31RestKit (Prime31's REST/JSON kit) and
// SimpleJSON (a JSON library).
namespace P31RestKit
{
}

namespace SimpleJSON
{
}
