/*
 * Names a language choice by display name and code, both empty by default.
 */
namespace BRADENOR.Models
{
    public class Localization
    {
        public string Name { get; set; } = "";
        public string Code { get; set; } = "";
    }
}
