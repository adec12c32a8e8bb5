/*
 * Tests the static helpers and configuration types that need no server: message id and name checks
 * in StringUtil, enum parsing in EnumHelper, service URL building in OipClientUtil, the
 * IncludedStages property of StronglyTypedClientContext, and DefaultOipSpcfConfiguration.Copy.
 */
using Intuit.Spc.Foundations.Portability;
using Intuit.Spc.Foundations.Portability.Collections;
using Intuit.Spc.Foundations.Primary.Config;
using Intuit.Spc.Foundations.Primary.Logging;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Exception;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Impl;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Types;
using Intuit.Spc.Oip.Messaging.Client.Externalapi.Util;
using Xunit;

namespace OipClient.Tests
{
  public class ExternalApiTests
  {
    [Fact]
    public void MessageIdIsThirtyTwoHexDigitsADashAndEightDigits()
    {
      // A valid id is 32 hex digits of either case, a dash, then exactly 8 decimal digits. Each
      // false case below breaks one part: a tail one digit short, a non-hex g, an underscore for
      // the dash, and a letter in the tail.
      Assert.True(StringUtil.IsMessageId("0123456789abcdefABCDEF0123456789-12345678"));
      Assert.False(StringUtil.IsMessageId(null));
      Assert.False(StringUtil.IsMessageId("0123456789abcdefABCDEF0123456789-1234567"));
      Assert.False(StringUtil.IsMessageId("0123456789abcdefABCDEF012345678g-12345678"));
      Assert.False(StringUtil.IsMessageId("0123456789abcdefABCDEF0123456789_12345678"));
      Assert.False(StringUtil.IsMessageId("0123456789abcdefABCDEF0123456789-1234567x"));
    }

    [Fact]
    public void NameTypeTakesLettersDigitsAndFourMarksUpTo128Characters()
    {
      // Letters, digits and the marks - _ . ~ are accepted, and 128 characters is the longest
      // accepted name.
      Assert.True(StringUtil.IsNameType("a-Z_0.9~"));
      Assert.True(StringUtil.IsNameType(new string('a', 128)));
      Assert.False(StringUtil.IsNameType(new string('a', 129)));
      // Spaces are refused, whether the name is only whitespace or has a space inside.
      Assert.False(StringUtil.IsNameType("  "));
      Assert.False(StringUtil.IsNameType("a b"));
      // AssertIsNameType throws with the field name it was given, so the error names the field
      // that held the bad value.
      InvalidParameterException e = Assert.Throws<InvalidParameterException>(() => StringUtil.AssertIsNameType("Channel", "a/b"));
      Assert.Equal("Channel", e.FieldName);
    }

    [Fact]
    public void EnumHelperParsesWireNamesAndRefusesOthers()
    {
      Assert.Equal(PriorityEnum.Default, EnumHelper.ValueOfPriority("Default"));
      // The wire name "Highest" maps to Critical, so wire names do not always match enum member
      // names.
      Assert.Equal(PriorityEnum.Critical, EnumHelper.ValueOfPriority("Highest"));
      Assert.Equal(SpcfLevel.Debug, EnumHelper.ValueOfSpcfLevel("Debug"));
      // A null name parses to null, but an unknown name throws InternalDataException rather than
      // returning null.
      Assert.Null(EnumHelper.ValueOfSpcfLevel(null));
      Assert.Throws<InternalDataException>(() => EnumHelper.ValueOfChannelType("Multicast"));
      Assert.Throws<InternalDataException>(() => EnumHelper.ValueOfSpcfLevel("Verbose"));
    }

    [Fact]
    public void ServiceUrlsFollowHostAndSecureSetting()
    {
      DefaultOipSpcfConfiguration config = new DefaultOipSpcfConfiguration();
      config.SetEntry(OipConfigKeys.OIP_SERVER_HOST, "oip.test:81");
      // Each URL is the host with its port kept, then a service path and Bean name. The scheme is
      // https because REQUIRE_SECURE_COMM defaults to true.
      Assert.Equal("https://oip.test:81/Messaging_v1_1/MessagingBean", OipClientUtil.GenerateMessagingUrl(config));
      Assert.Equal("https://oip.test:81/ServerManager_v1_1/ServerManagerBean", OipClientUtil.GenerateServerManagerUrl(config));
      Assert.Equal("https://oip.test:81/ChannelManager_v1_1/ChannelManagerBean", OipClientUtil.GenerateChannelManagerUrl(config));
      Assert.Equal("https://oip.test:81/MessageManager_v1_1/MessageManagerBean", OipClientUtil.GenerateMessageManagerUrl(config));
      // Turning secure communication off switches the scheme to http; the host and path are
      // unchanged.
      config.SetBoolean(OipConfigKeys.REQUIRE_SECURE_COMM, false);
      Assert.Equal("http://oip.test:81/Messaging_v1_1/MessagingBean", OipClientUtil.GenerateMessagingUrl(config));
    }

    [Fact]
    public void IncludedStagesAreWrittenAsACommaListAndReadBack()
    {
      StronglyTypedClientContext ctxt = new StronglyTypedClientContext();
      SpcfList<int> stages = SpcfFactory.Instance.CreateArrayList<int>();
      stages.Add(2);
      stages.Add(5);
      ctxt.IncludedStages = stages;
      // The stages are stored under the context key "IncludeStage" as a comma list with no spaces,
      // and reading the property parses them back as integers.
      Assert.Equal("2,5", ctxt.Get("IncludeStage"));
      Assert.Equal(new[] { 2, 5 }, ctxt.IncludedStages);
      // Setting null reads back as an empty list rather than null.
      ctxt.IncludedStages = null;
      Assert.Empty(ctxt.IncludedStages);
    }

    [Fact]
    public void ConfigurationCopyKeepsTheValuesAndIsIndependent()
    {
      DefaultOipSpcfConfiguration config = new DefaultOipSpcfConfiguration();
      config.SetEntry(OipConfigKeys.CUSTOMER_ID, "customer-1");
      config.SetBoolean(OipConfigKeys.STUB_SERVER_CALLS, true);
      ISpcfConfiguration copy = config.Copy;
      // This change after Copy must not reach the copy.
      config.SetEntry(OipConfigKeys.CUSTOMER_ID, "customer-2");
      Assert.Equal("customer-1", copy.GetString(OipConfigKeys.CUSTOMER_ID));
      Assert.True(copy.GetBoolean(OipConfigKeys.STUB_SERVER_CALLS));
      // The copy also answers for keys never set: secure communication true and a timeout of
      // 60000.
      Assert.True(copy.GetBoolean(OipConfigKeys.REQUIRE_SECURE_COMM));
      Assert.Equal(60000, copy.GetInt(OipConfigKeys.TIMEOUT_MILLIS));
    }
  }
}
