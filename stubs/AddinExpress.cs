// Stand-in for Add-in Express for Office, a commercial library that no registry here serves.
// src/AddressView/cAVSettings.cs names its namespaces in two using lines and uses none of its
// members, so these empty namespace declarations are all it needs.
namespace AddinExpress.OL
{
}

namespace AddinExpress.MSO
{
}
