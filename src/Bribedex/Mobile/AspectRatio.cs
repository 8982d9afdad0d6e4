/*
 * Names four screen aspect ratios; the underscore is there because an identifier cannot begin with
 * a digit.
 */
namespace Bribedex.Mobile {

public enum AspectRatio {
    _4x3,
    _16x9,
    _3x2,
    _16x10
}
}
