namespace App.Configuration {
    using App.Localization2;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "18.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class LocalizedStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal LocalizedStrings() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager Manager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SELSAVIA-UI.Properties.Resources", typeof(LocalizedStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentCulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        public static string Text002() {
            return Manager.GetString(StringTable.Entry134(), resourceCulture);
        }

        public static string Text003() {
            return Manager.GetString(StringTable.Entry135(), resourceCulture);
        }

        public static string Text004() {
            return Manager.GetString(StringTable.Entry136(), resourceCulture);
        }

        public static string Text005() {
            return Manager.GetString(StringTable.Entry137(), resourceCulture);
        }

        public static string Text006() {
            return Manager.GetString(StringTable.Entry138(), resourceCulture);
        }

        public static string Text007() {
            return Manager.GetString(StringTable.Entry139(), resourceCulture);
        }

        public static string Text008() {
            return Manager.GetString(StringTable.Entry140(), resourceCulture);
        }

        public static string Text009() {
            return Manager.GetString(StringTable.Entry141(), resourceCulture);
        }

        public static string Text010() {
            return Manager.GetString(StringTable.Entry142(), resourceCulture);
        }

        public static string Text011() {
            return Manager.GetString(StringTable.Entry143(), resourceCulture);
        }

        public static string Text012() {
            return Manager.GetString(StringTable.Entry144(), resourceCulture);
        }

        public static string Text013() {
            return Manager.GetString(StringTable.Entry145(), resourceCulture);
        }

        public static string Text014() {
            return Manager.GetString(StringTable.Entry146(), resourceCulture);
        }

        public static string Text015() {
            return Manager.GetString(StringTable.Entry147(), resourceCulture);
        }

        public static string Text016() {
            return Manager.GetString(StringTable.Entry148(), resourceCulture);
        }

        public static string Text017() {
            return Manager.GetString(StringTable.Entry149(), resourceCulture);
        }

        public static string Text018() {
            return Manager.GetString(StringTable.Entry150(), resourceCulture);
        }

        public static string Text019() {
            return Manager.GetString(StringTable.Entry151(), resourceCulture);
        }

        public static string Text020() {
            return Manager.GetString(StringTable.Entry152(), resourceCulture);
        }

        public static string Text021() {
            return Manager.GetString(StringTable.Entry153(), resourceCulture);
        }

        public static string Text022() {
            return Manager.GetString(StringTable.Entry154(), resourceCulture);
        }

        public static string Text023() {
            return Manager.GetString(StringTable.Entry155(), resourceCulture);
        }

        public static string Text024() {
            return Manager.GetString(StringTable.Entry156(), resourceCulture);
        }

        public static string Text025() {
            return Manager.GetString(StringTable.Entry157(), resourceCulture);
        }

        public static string Text026() {
            return Manager.GetString(StringTable.Entry158(), resourceCulture);
        }

        public static string Text027() {
            return Manager.GetString(StringTable.Entry159(), resourceCulture);
        }

        public static string Text028() {
            return Manager.GetString(StringTable.Entry160(), resourceCulture);
        }

        public static string Text029() {
            return Manager.GetString(StringTable.Entry161(), resourceCulture);
        }

        public static string Text030() {
            return Manager.GetString(StringTable.Entry162(), resourceCulture);
        }

        public static string Text031() {
            return Manager.GetString(StringTable.Entry163(), resourceCulture);
        }

        public static string Text032() {
            return Manager.GetString(StringTable.Entry164(), resourceCulture);
        }

        public static string Text033() {
            return Manager.GetString(StringTable.Entry165(), resourceCulture);
        }

        public static string Text034() {
            return Manager.GetString(StringTable.Entry166(), resourceCulture);
        }

        public static string Text035() {
            return Manager.GetString(StringTable.Entry167(), resourceCulture);
        }

        public static string Text036() {
            return Manager.GetString(StringTable.Entry168(), resourceCulture);
        }

        public static string Text037() {
            return Manager.GetString(StringTable.Entry169(), resourceCulture);
        }

        public static string Text038() {
            return Manager.GetString(StringTable.Entry170(), resourceCulture);
        }

        public static string Text039() {
            return Manager.GetString(StringTable.Entry171(), resourceCulture);
        }

        public static string Text040() {
            return Manager.GetString(StringTable.Entry172(), resourceCulture);
        }

        public static string Text041() {
            return Manager.GetString(StringTable.Entry173(), resourceCulture);
        }

        public static string Text042() {
            return Manager.GetString(StringTable.Entry174(), resourceCulture);
        }

        public static string Text043() {
            return Manager.GetString(StringTable.Entry175(), resourceCulture);
        }

        public static string Text044() {
            return Manager.GetString(StringTable.Entry176(), resourceCulture);
        }

        public static string Text045() {
            return Manager.GetString(StringTable.Entry177(), resourceCulture);
        }

        public static string Text046() {
            return Manager.GetString(StringTable.Entry178(), resourceCulture);
        }

        public static string Text047() {
            return Manager.GetString(StringTable.Entry179(), resourceCulture);
        }

        public static string Text048() {
            return Manager.GetString(StringTable.Entry180(), resourceCulture);
        }

        public static string Text049() {
            return Manager.GetString(StringTable.Entry181(), resourceCulture);
        }

        public static string Text050() {
            return Manager.GetString(StringTable.Entry182(), resourceCulture);
        }

        public static string Text051() {
            return Manager.GetString(StringTable.Entry183(), resourceCulture);
        }

        public static string Text052() {
            return Manager.GetString(StringTable.Entry184(), resourceCulture);
        }

        public static string Text053() {
            return Manager.GetString(StringTable.Entry185(), resourceCulture);
        }

        public static string Text054() {
            return Manager.GetString(StringTable.Entry186(), resourceCulture);
        }

        public static string Text055() {
            return Manager.GetString(StringTable.Entry187(), resourceCulture);
        }

        public static string Text056() {
            return Manager.GetString(StringTable.Entry188(), resourceCulture);
        }

        public static string Text057() {
            return Manager.GetString(StringTable.Entry189(), resourceCulture);
        }

        public static string Text058() {
            return Manager.GetString(StringTable.Entry190(), resourceCulture);
        }

        public static string Text059() {
            return Manager.GetString(StringTable.Entry191(), resourceCulture);
        }

        public static string Text060() {
            return Manager.GetString(StringTable.Entry192(), resourceCulture);
        }

        public static string Text061() {
            return Manager.GetString(StringTable.Entry193(), resourceCulture);
        }

        public static string Text062() {
            return Manager.GetString(StringTable.Entry194(), resourceCulture);
        }

        public static string Text063() {
            return Manager.GetString(StringTable.Entry195(), resourceCulture);
        }

        public static string Text064() {
            return Manager.GetString(StringTable.Entry196(), resourceCulture);
        }

        public static string Text065() {
            return Manager.GetString(StringTable.Entry197(), resourceCulture);
        }

        public static string Text066() {
            return Manager.GetString(StringTable.Entry198(), resourceCulture);
        }

        public static string Text067() {
            return Manager.GetString(StringTable.Entry199(), resourceCulture);
        }

        public static string Text068() {
            return Manager.GetString(StringTable.Entry200(), resourceCulture);
        }

        public static string Text069() {
            return Manager.GetString(StringTable.Entry201(), resourceCulture);
        }

        public static string Text070() {
            return Manager.GetString(StringTable.Entry202(), resourceCulture);
        }

        public static string Text071() {
            return Manager.GetString(StringTable.Entry203(), resourceCulture);
        }

        public static string Text072() {
            return Manager.GetString(StringTable.Entry204(), resourceCulture);
        }

        public static string Text073() {
            return Manager.GetString(StringTable.Entry205(), resourceCulture);
        }

        public static string Text074() {
            return Manager.GetString(StringTable.Entry206(), resourceCulture);
        }

        public static string Text075() {
            return Manager.GetString(StringTable.Entry207(), resourceCulture);
        }

        public static string Text076() {
            return Manager.GetString(StringTable.Entry208(), resourceCulture);
        }

        public static string Text077() {
            return Manager.GetString(StringTable.Entry209(), resourceCulture);
        }

        public static string Text078() {
            return Manager.GetString(StringTable.Entry210(), resourceCulture);
        }

        public static string Text079() {
            return Manager.GetString(StringTable.Entry211(), resourceCulture);
        }

        public static string Text080() {
            return Manager.GetString(StringTable.Entry212(), resourceCulture);
        }

        public static string Text081() {
            return Manager.GetString(StringTable.Entry213(), resourceCulture);
        }

        public static string Text082() {
            return Manager.GetString(StringTable.Entry214(), resourceCulture);
        }

        public static string Text083() {
            return Manager.GetString(StringTable.Entry215(), resourceCulture);
        }

        public static string Text084() {
            return Manager.GetString(StringTable.Entry216(), resourceCulture);
        }

        public static string Text085() {
            return Manager.GetString(StringTable.Entry217(), resourceCulture);
        }

        public static string Text086() {
            return Manager.GetString(StringTable.Entry218(), resourceCulture);
        }

        public static string Text087() {
            return Manager.GetString(StringTable.Entry219(), resourceCulture);
        }

        public static string Text088() {
            return Manager.GetString(StringTable.Entry220(), resourceCulture);
        }

        public static string Text089() {
            return Manager.GetString(StringTable.Entry221(), resourceCulture);
        }

        public static string Text090() {
            return Manager.GetString(StringTable.Entry222(), resourceCulture);
        }

        public static string Text091() {
            return Manager.GetString(StringTable.Entry223(), resourceCulture);
        }

        public static string Text092() {
            return Manager.GetString(StringTable.Entry224(), resourceCulture);
        }

        public static string Text093() {
            return Manager.GetString(StringTable.Entry225(), resourceCulture);
        }

        public static string Text094() {
            return Manager.GetString(StringTable.Entry226(), resourceCulture);
        }

        public static string Text095() {
            return Manager.GetString(StringTable.Entry227(), resourceCulture);
        }

        public static string Text096() {
            return Manager.GetString(StringTable.Entry228(), resourceCulture);
        }

        public static string Text097() {
            return Manager.GetString(StringTable.Entry229(), resourceCulture);
        }

        public static string Text098() {
            return Manager.GetString(StringTable.Entry230(), resourceCulture);
        }

        public static string Text099() {
            return Manager.GetString(StringTable.Entry231(), resourceCulture);
        }

        public static string Text100() {
            return Manager.GetString(StringTable.Entry232(), resourceCulture);
        }

        public static string Text101() {
            return Manager.GetString(StringTable.Entry233(), resourceCulture);
        }

        public static string Text102() {
            return Manager.GetString(StringTable.Entry234(), resourceCulture);
        }

        public static string Text103() {
            return Manager.GetString(StringTable.Entry012(), resourceCulture);
        }

        public static string Text104() {
            return Manager.GetString(StringTable.Entry235(), resourceCulture);
        }

        public static string Text105() {
            return Manager.GetString(StringTable.Entry236(), resourceCulture);
        }

        public static string Text106() {
            return Manager.GetString(StringTable.Entry237(), resourceCulture);
        }

        public static string Text107() {
            return Manager.GetString(StringTable.Entry238(), resourceCulture);
        }

        public static string Text108() {
            return Manager.GetString(StringTable.Entry055(), resourceCulture);
        }

        public static string Text109() {
            return Manager.GetString(StringTable.Entry239(), resourceCulture);
        }

        public static string Text110() {
            return Manager.GetString(StringTable.Entry240(), resourceCulture);
        }

        public static string Text111() {
            return Manager.GetString(StringTable.Entry241(), resourceCulture);
        }

        public static string Text112() {
            return Manager.GetString(StringTable.Entry242(), resourceCulture);
        }

        public static string Text113() {
            return Manager.GetString(StringTable.Entry243(), resourceCulture);
        }

        public static string Text114() {
            return Manager.GetString(StringTable.Entry244(), resourceCulture);
        }

        public static string Text115() {
            return Manager.GetString(StringTable.Entry245(), resourceCulture);
        }

        public static string Text116() {
            return Manager.GetString(StringTable.Entry246(), resourceCulture);
        }

        public static string Text117() {
            return Manager.GetString(StringTable.Entry247(), resourceCulture);
        }

        public static string Text118() {
            return Manager.GetString(StringTable.Entry248(), resourceCulture);
        }

        public static string Text119() {
            return Manager.GetString(StringTable.Entry249(), resourceCulture);
        }

        public static string Text120() {
            return Manager.GetString(StringTable.Entry250(), resourceCulture);
        }

        public static string Text121() {
            return Manager.GetString(StringTable.Entry251(), resourceCulture);
        }

        public static string Text122() {
            return Manager.GetString(StringTable.Entry252(), resourceCulture);
        }

        public static string Text123() {
            return Manager.GetString(StringTable.Entry253(), resourceCulture);
        }

        public static string Text124() {
            return Manager.GetString(StringTable.Entry254(), resourceCulture);
        }

        public static string Text125() {
            return Manager.GetString(StringTable.Entry255(), resourceCulture);
        }

        public static string Text126() {
            return Manager.GetString(StringTable.Entry256(), resourceCulture);
        }

        public static string Text127() {
            return Manager.GetString(StringTable.Entry257(), resourceCulture);
        }

        public static string Text128() {
            return Manager.GetString(StringTable.Entry258(), resourceCulture);
        }

        public static string Text129() {
            return Manager.GetString(StringTable.Entry259(), resourceCulture);
        }

        public static string Text130() {
            return Manager.GetString(StringTable.Entry260(), resourceCulture);
        }

        public static string Text131() {
            return Manager.GetString(StringTable.Entry261(), resourceCulture);
        }

        public static string Text132() {
            return Manager.GetString(StringTable.Entry262(), resourceCulture);
        }

        public static string Text133() {
            return Manager.GetString(StringTable.Entry263(), resourceCulture);
        }

        public static string Text134() {
            return Manager.GetString(StringTable.Entry264(), resourceCulture);
        }

        public static string Text135() {
            return Manager.GetString(StringTable.Entry265(), resourceCulture);
        }

        public static string Text136() {
            return Manager.GetString(StringTable.Entry266(), resourceCulture);
        }

        public static string Text137() {
            return Manager.GetString(StringTable.Entry267(), resourceCulture);
        }

        public static string Text138() {
            return Manager.GetString(StringTable.Entry268(), resourceCulture);
        }

        public static string Text139() {
            return Manager.GetString(StringTable.Entry269(), resourceCulture);
        }

        public static string Text140() {
            return Manager.GetString(StringTable.Entry270(), resourceCulture);
        }

        public static string Text141() {
            return Manager.GetString(StringTable.Entry271(), resourceCulture);
        }

        public static string Text142() {
            return Manager.GetString(StringTable.Entry272(), resourceCulture);
        }

        public static string Text143() {
            return Manager.GetString(StringTable.Entry273(), resourceCulture);
        }

        public static string Text144() {
            return Manager.GetString(StringTable.Entry274(), resourceCulture);
        }

        public static string Text145() {
            return Manager.GetString(StringTable.Entry275(), resourceCulture);
        }

        public static string Text146() {
            return Manager.GetString(StringTable.Entry276(), resourceCulture);
        }

        public static string Text147() {
            return Manager.GetString(StringTable.Entry277(), resourceCulture);
        }

        public static string Text148() {
            return Manager.GetString(StringTable.Entry278(), resourceCulture);
        }

        public static string Text149() {
            return Manager.GetString(StringTable.Entry279(), resourceCulture);
        }

        public static string Text150() {
            return Manager.GetString(StringTable.Entry280(), resourceCulture);
        }

        public static string Text151() {
            return Manager.GetString(StringTable.Entry281(), resourceCulture);
        }

        public static string Text152() {
            return Manager.GetString(StringTable.Entry282(), resourceCulture);
        }

        public static string Text153() {
            return Manager.GetString(StringTable.Entry283(), resourceCulture);
        }

        public static string Text154() {
            return Manager.GetString(StringTable.Entry284(), resourceCulture);
        }

        public static string Text155() {
            return Manager.GetString(StringTable.Entry285(), resourceCulture);
        }

        public static string Text156() {
            return Manager.GetString(StringTable.Entry286(), resourceCulture);
        }

        public static string Text157() {
            return Manager.GetString(StringTable.Entry287(), resourceCulture);
        }

        public static string Text158() {
            return Manager.GetString(StringTable.Entry288(), resourceCulture);
        }

        public static string Text159() {
            return Manager.GetString(StringTable.Entry289(), resourceCulture);
        }

        public static string Text160() {
            return Manager.GetString(StringTable.Entry290(), resourceCulture);
        }

        public static string Text161() {
            return Manager.GetString(StringTable.Entry291(), resourceCulture);
        }

        public static string Text162() {
            return Manager.GetString(StringTable.Entry292(), resourceCulture);
        }

        public static string Text163() {
            return Manager.GetString(StringTable.Entry293(), resourceCulture);
        }

        public static string Text164() {
            return Manager.GetString(StringTable.Entry294(), resourceCulture);
        }

        public static string Text165() {
            return Manager.GetString(StringTable.Entry295(), resourceCulture);
        }

        public static string Text166() {
            return Manager.GetString(StringTable.Entry105(), resourceCulture);
        }

        public static string Text167() {
            return Manager.GetString(StringTable.Entry296(), resourceCulture);
        }

        public static string Text168() {
            return Manager.GetString(StringTable.Entry297(), resourceCulture);
        }

        public static string Text169() {
            return Manager.GetString(StringTable.Entry298(), resourceCulture);
        }

        public static string Text170() {
            return Manager.GetString(StringTable.Entry299(), resourceCulture);
        }

        public static string Text171() {
            return Manager.GetString(StringTable.Entry300(), resourceCulture);
        }

        public static string Text172() {
            return Manager.GetString(StringTable.Entry301(), resourceCulture);
        }

        public static string Text173() {
            return Manager.GetString(StringTable.Entry302(), resourceCulture);
        }

        public static string Text174() {
            return Manager.GetString(StringTable.Entry303(), resourceCulture);
        }

        public static string Text175() {
            return Manager.GetString(StringTable.Entry304(), resourceCulture);
        }

        public static string Text176() {
            return Manager.GetString(StringTable.Entry305(), resourceCulture);
        }

        public static string Text177() {
            return Manager.GetString(StringTable.Entry306(), resourceCulture);
        }

        public static string Text178() {
            return Manager.GetString(StringTable.Entry307(), resourceCulture);
        }

        public static string Text179() {
            return Manager.GetString(StringTable.Entry308(), resourceCulture);
        }

        public static string Text180() {
            return Manager.GetString(StringTable.Entry309(), resourceCulture);
        }

        public static string Text181() {
            return Manager.GetString(StringTable.Entry310(), resourceCulture);
        }

        public static string Text182() {
            return Manager.GetString(StringTable.Entry311(), resourceCulture);
        }

        public static string Text183() {
            return Manager.GetString(StringTable.Entry312(), resourceCulture);
        }

        public static string Text184() {
            return Manager.GetString(StringTable.Entry313(), resourceCulture);
        }

        public static string Text185() {
            return Manager.GetString(StringTable.Entry314(), resourceCulture);
        }

        public static string Text186() {
            return Manager.GetString(StringTable.Entry315(), resourceCulture);
        }

        public static string Text187() {
            return Manager.GetString(StringTable.Entry316(), resourceCulture);
        }

        public static string Text188() {
            return Manager.GetString(StringTable.Entry317(), resourceCulture);
        }

        public static string Text189() {
            return Manager.GetString(StringTable.Entry318(), resourceCulture);
        }

        public static string Text190() {
            return Manager.GetString(StringTable.Entry319(), resourceCulture);
        }

        public static string Text191() {
            return Manager.GetString(StringTable.Entry320(), resourceCulture);
        }

        public static string Text192() {
            return Manager.GetString(StringTable.Entry321(), resourceCulture);
        }

        public static string Text193() {
            return Manager.GetString(StringTable.Entry322(), resourceCulture);
        }

        public static string Text194() {
            return Manager.GetString(StringTable.Entry323(), resourceCulture);
        }

        public static string Text195() {
            return Manager.GetString(StringTable.Entry324(), resourceCulture);
        }

        public static string Text196() {
            return Manager.GetString(StringTable.Entry325(), resourceCulture);
        }

        public static string Text197() {
            return Manager.GetString(StringTable.Entry326(), resourceCulture);
        }

        public static string Text198() {
            return Manager.GetString(StringTable.Entry327(), resourceCulture);
        }

        public static string Text199() {
            return Manager.GetString(StringTable.Entry328(), resourceCulture);
        }

        public static string Text200() {
            return Manager.GetString(StringTable.Entry329(), resourceCulture);
        }

        public static string Text201() {
            return Manager.GetString(StringTable.Entry330(), resourceCulture);
        }

        public static string Text202() {
            return Manager.GetString(StringTable.Entry331(), resourceCulture);
        }

        public static string Text203() {
            return Manager.GetString(StringTable.Entry332(), resourceCulture);
        }

        public static string Text204() {
            return Manager.GetString(StringTable.Entry333(), resourceCulture);
        }

        public static string Text205() {
            return Manager.GetString(StringTable.Entry334(), resourceCulture);
        }

        public static string Text206() {
            return Manager.GetString(StringTable.Entry335(), resourceCulture);
        }

        public static string Text207() {
            return Manager.GetString(StringTable.Entry336(), resourceCulture);
        }

        public static string Text208() {
            return Manager.GetString(StringTable.Entry337(), resourceCulture);
        }

        public static string Text209() {
            return Manager.GetString(StringTable.Entry338(), resourceCulture);
        }

        public static string Text210() {
            return Manager.GetString(StringTable.Entry339(), resourceCulture);
        }

        public static string Text211() {
            return Manager.GetString(StringTable.Entry340(), resourceCulture);
        }

        public static string Text212() {
            return Manager.GetString(StringTable.Entry341(), resourceCulture);
        }

        public static string Text213() {
            return Manager.GetString(StringTable.Entry342(), resourceCulture);
        }

        public static string Text214() {
            return Manager.GetString(StringTable.Entry343(), resourceCulture);
        }

        public static string Text215() {
            return Manager.GetString(StringTable.Entry344(), resourceCulture);
        }

        public static string Text216() {
            return Manager.GetString(StringTable.Entry345(), resourceCulture);
        }

        public static string Text217() {
            return Manager.GetString(StringTable.Entry346(), resourceCulture);
        }

        public static string Text218() {
            return Manager.GetString(StringTable.Entry347(), resourceCulture);
        }

        public static string Text219() {
            return Manager.GetString(StringTable.Entry348(), resourceCulture);
        }

        public static string Text220() {
            return Manager.GetString(StringTable.Entry349(), resourceCulture);
        }

        public static string Text221() {
            return Manager.GetString(StringTable.Entry350(), resourceCulture);
        }

        public static string Text222() {
            return Manager.GetString(StringTable.Entry351(), resourceCulture);
        }

        public static string Text223() {
            return Manager.GetString(StringTable.Entry352(), resourceCulture);
        }

        public static string Text224() {
            return Manager.GetString(StringTable.Entry353(), resourceCulture);
        }

        public static string Text225() {
            return Manager.GetString(StringTable.Entry354(), resourceCulture);
        }

        public static string Text226() {
            return Manager.GetString(StringTable.Entry355(), resourceCulture);
        }

        public static string Text227() {
            return Manager.GetString(StringTable.Entry356(), resourceCulture);
        }

        public static string Text228() {
            return Manager.GetString(StringTable.Entry357(), resourceCulture);
        }

        public static string Text229() {
            return Manager.GetString(StringTable.Entry358(), resourceCulture);
        }

        public static string Text230() {
            return Manager.GetString(StringTable.Entry359(), resourceCulture);
        }

        public static string Text231() {
            return Manager.GetString(StringTable.Entry360(), resourceCulture);
        }

        public static string Text232() {
            return Manager.GetString(StringTable.Entry361(), resourceCulture);
        }

        public static string Text233() {
            return Manager.GetString(StringTable.Entry362(), resourceCulture);
        }

        public static string Text234() {
            return Manager.GetString(StringTable.Entry363(), resourceCulture);
        }

        public static string Text235() {
            return Manager.GetString(StringTable.Entry364(), resourceCulture);
        }

        public static string Text236() {
            return Manager.GetString(StringTable.Entry365(), resourceCulture);
        }

        public static string Text237() {
            return Manager.GetString(StringTable.Entry366(), resourceCulture);
        }

        public static string Text238() {
            return Manager.GetString(StringTable.Entry367(), resourceCulture);
        }

        public static string Text239() {
            return Manager.GetString(StringTable.Entry368(), resourceCulture);
        }

        public static string Text240() {
            return Manager.GetString(StringTable.Entry369(), resourceCulture);
        }

        public static string Text241() {
            return Manager.GetString(StringTable.Entry370(), resourceCulture);
        }

        public static string Text242() {
            return Manager.GetString(StringTable.Entry103(), resourceCulture);
        }

        public static string Text243() {
            return Manager.GetString(StringTable.Entry371(), resourceCulture);
        }

        public static string Text244() {
            return Manager.GetString(StringTable.Entry372(), resourceCulture);
        }

        public static string Text245() {
            return Manager.GetString(StringTable.Entry373(), resourceCulture);
        }

        public static string Text246() {
            return Manager.GetString(StringTable.Entry374(), resourceCulture);
        }

        public static string Text247() {
            return Manager.GetString(StringTable.Entry116(), resourceCulture);
        }

        public static string Text248() {
            return Manager.GetString(StringTable.Entry375(), resourceCulture);
        }

        public static string Text249() {
            return Manager.GetString(StringTable.Entry376(), resourceCulture);
        }

        public static string Text250() {
            return Manager.GetString(StringTable.Entry377(), resourceCulture);
        }

        public static string Text251() {
            return Manager.GetString(StringTable.Entry378(), resourceCulture);
        }

        public static string Text252() {
            return Manager.GetString(StringTable.Entry379(), resourceCulture);
        }

        public static string Text253() {
            return Manager.GetString(StringTable.Entry380(), resourceCulture);
        }

        public static string Text254() {
            return Manager.GetString(StringTable.Entry381(), resourceCulture);
        }

        public static string Text255() {
            return Manager.GetString(StringTable.Entry382(), resourceCulture);
        }

        public static string Text256() {
            return Manager.GetString(StringTable.Entry383(), resourceCulture);
        }

        public static string Text257() {
            return Manager.GetString(StringTable.Entry384(), resourceCulture);
        }

        public static string Text258() {
            return Manager.GetString(StringTable.Entry385(), resourceCulture);
        }

        public static string Text259() {
            return Manager.GetString(StringTable.Entry386(), resourceCulture);
        }

        public static string Text260() {
            return Manager.GetString(StringTable.Entry387(), resourceCulture);
        }

        public static string Text261() {
            return Manager.GetString(StringTable.Entry388(), resourceCulture);
        }

        public static string Text262() {
            return Manager.GetString(StringTable.Entry389(), resourceCulture);
        }

        public static string Text263() {
            return Manager.GetString(StringTable.Entry390(), resourceCulture);
        }

        public static string Text264() {
            return Manager.GetString(StringTable.Entry391(), resourceCulture);
        }

        public static string Text265() {
            return Manager.GetString(StringTable.Entry392(), resourceCulture);
        }

        public static string Text266() {
            return Manager.GetString(StringTable.Entry393(), resourceCulture);
        }

        public static string Text267() {
            return Manager.GetString(StringTable.Entry394(), resourceCulture);
        }

        public static string Text268() {
            return Manager.GetString(StringTable.Entry395(), resourceCulture);
        }

        public static string Text269() {
            return Manager.GetString(StringTable.Entry396(), resourceCulture);
        }

        public static string Text270() {
            return Manager.GetString(StringTable.Entry397(), resourceCulture);
        }

        public static string Text271() {
            return Manager.GetString(StringTable.Entry398(), resourceCulture);
        }

        public static string Text272() {
            return Manager.GetString(StringTable.Entry399(), resourceCulture);
        }

        public static string Text273() {
            return Manager.GetString(StringTable.Entry400(), resourceCulture);
        }

        public static string Text274() {
            return Manager.GetString(StringTable.Entry401(), resourceCulture);
        }

        public static string Text275() {
            return Manager.GetString(StringTable.Entry402(), resourceCulture);
        }

        public static string Text276() {
            return Manager.GetString(StringTable.Entry403(), resourceCulture);
        }

        public static string Text277() {
            return Manager.GetString(StringTable.Entry404(), resourceCulture);
        }

        public static string Text278() {
            return Manager.GetString(StringTable.Entry405(), resourceCulture);
        }

        public static string Text279() {
            return Manager.GetString(StringTable.Entry406(), resourceCulture);
        }

        public static string Text280() {
            return Manager.GetString(StringTable.Entry407(), resourceCulture);
        }

        public static string Text281() {
            return Manager.GetString(StringTable.Entry408(), resourceCulture);
        }

        public static string Text282() {
            return Manager.GetString(StringTable.Entry409(), resourceCulture);
        }

        public static string Text283() {
            return Manager.GetString(StringTable.Entry410(), resourceCulture);
        }

        public static string Text284() {
            return Manager.GetString(StringTable.Entry411(), resourceCulture);
        }

        public static string Text285() {
            return Manager.GetString(StringTable.Entry412(), resourceCulture);
        }

        public static string Text286() {
            return Manager.GetString(StringTable.Entry413(), resourceCulture);
        }

        public static string Text287() {
            return Manager.GetString(StringTable.Entry414(), resourceCulture);
        }

        public static string Text288() {
            return Manager.GetString(StringTable.Entry415(), resourceCulture);
        }

        public static string Text289() {
            return Manager.GetString(StringTable.Entry416(), resourceCulture);
        }

        public static string Text290() {
            return Manager.GetString(StringTable.Entry417(), resourceCulture);
        }

        public static string Text291() {
            return Manager.GetString(StringTable.Entry418(), resourceCulture);
        }

        public static string Text292() {
            return Manager.GetString(StringTable.Entry419(), resourceCulture);
        }

        public static string Text293() {
            return Manager.GetString(StringTable.Entry420(), resourceCulture);
        }

        public static string Text294() {
            return Manager.GetString(StringTable.Entry421(), resourceCulture);
        }

        public static string Text295() {
            return Manager.GetString(StringTable.Entry422(), resourceCulture);
        }

        public static string Text296() {
            return Manager.GetString(StringTable.Entry423(), resourceCulture);
        }

        public static string Text297() {
            return Manager.GetString(StringTable.Entry424(), resourceCulture);
        }

        public static string Text298() {
            return Manager.GetString(StringTable.Entry425(), resourceCulture);
        }

        public static string Text299() {
            return Manager.GetString(StringTable.Entry426(), resourceCulture);
        }

        public static string Text300() {
            return Manager.GetString(StringTable.Entry427(), resourceCulture);
        }

        public static string Text301() {
            return Manager.GetString(StringTable.Entry428(), resourceCulture);
        }

        public static string Text302() {
            return Manager.GetString(StringTable.Entry429(), resourceCulture);
        }

        public static string Text303() {
            return Manager.GetString(StringTable.Entry430(), resourceCulture);
        }

        public static string Text304() {
            return Manager.GetString(StringTable.Entry431(), resourceCulture);
        }

        public static string Text305() {
            return Manager.GetString(StringTable.Entry432(), resourceCulture);
        }

        public static string Text306() {
            return Manager.GetString(StringTable.Entry433(), resourceCulture);
        }

        public static string Text307() {
            return Manager.GetString(StringTable.Entry434(), resourceCulture);
        }

        public static string Text308() {
            return Manager.GetString(StringTable.Entry435(), resourceCulture);
        }

        public static string Text309() {
            return Manager.GetString(StringTable.Entry436(), resourceCulture);
        }

        public static string Text310() {
            return Manager.GetString(StringTable.Entry437(), resourceCulture);
        }

        public static string Text311() {
            return Manager.GetString(StringTable.Entry438(), resourceCulture);
        }

        public static string Text312() {
            return Manager.GetString(StringTable.Entry439(), resourceCulture);
        }

        public static string Text313() {
            return Manager.GetString(StringTable.Entry440(), resourceCulture);
        }

        public static string Text314() {
            return Manager.GetString(StringTable.Entry441(), resourceCulture);
        }

        public static string Text315() {
            return Manager.GetString(StringTable.Entry442(), resourceCulture);
        }

        public static string Text316() {
            return Manager.GetString(StringTable.Entry443(), resourceCulture);
        }

        public static string Text317() {
            return Manager.GetString(StringTable.Entry444(), resourceCulture);
        }

        public static string Text318() {
            return Manager.GetString(StringTable.Entry445(), resourceCulture);
        }

        public static string Text319() {
            return Manager.GetString(StringTable.Entry446(), resourceCulture);
        }

        public static string Text320() {
            return Manager.GetString(StringTable.Entry447(), resourceCulture);
        }

        public static string Text321() {
            return Manager.GetString(StringTable.Entry448(), resourceCulture);
        }

        public static string Text322() {
            return Manager.GetString(StringTable.Entry449(), resourceCulture);
        }

        public static string Text323() {
            return Manager.GetString(StringTable.Entry450(), resourceCulture);
        }

        public static string Text324() {
            return Manager.GetString(StringTable.Entry451(), resourceCulture);
        }

        public static string Text325() {
            return Manager.GetString(StringTable.Entry452(), resourceCulture);
        }

        public static string Text326() {
            return Manager.GetString(StringTable.Entry453(), resourceCulture);
        }

        public static string Text327() {
            return Manager.GetString(StringTable.Entry454(), resourceCulture);
        }

        public static string Text328() {
            return Manager.GetString(StringTable.Entry455(), resourceCulture);
        }

        public static string Text329() {
            return Manager.GetString(StringTable.Entry456(), resourceCulture);
        }

        public static string Text330() {
            return Manager.GetString(StringTable.Entry457(), resourceCulture);
        }

        public static string Text331() {
            return Manager.GetString(StringTable.Entry458(), resourceCulture);
        }

        public static string Text332() {
            return Manager.GetString(StringTable.Entry459(), resourceCulture);
        }

        public static string Text333() {
            return Manager.GetString(StringTable.Entry460(), resourceCulture);
        }

        public static string Text334() {
            return Manager.GetString(StringTable.Entry461(), resourceCulture);
        }

        public static string Text335() {
            return Manager.GetString(StringTable.Entry462(), resourceCulture);
        }

        public static string Text336() {
            return Manager.GetString(StringTable.Entry463(), resourceCulture);
        }

        public static string Text337() {
            return Manager.GetString(StringTable.Entry464(), resourceCulture);
        }

        public static string Text338() {
            return Manager.GetString(StringTable.Entry465(), resourceCulture);
        }

        public static string Text339() {
            return Manager.GetString(StringTable.Entry466(), resourceCulture);
        }

        public static string Text340() {
            return Manager.GetString(StringTable.Entry467(), resourceCulture);
        }

        public static string Text341() {
            return Manager.GetString(StringTable.Entry468(), resourceCulture);
        }

        public static string Text342() {
            return Manager.GetString(StringTable.Entry469(), resourceCulture);
        }

        public static string Text343() {
            return Manager.GetString(StringTable.Entry470(), resourceCulture);
        }

        public static string Text344() {
            return Manager.GetString(StringTable.Entry471(), resourceCulture);
        }

        public static string Text345() {
            return Manager.GetString(StringTable.Entry472(), resourceCulture);
        }

        public static string Text346() {
            return Manager.GetString(StringTable.Entry473(), resourceCulture);
        }

        public static string Text347() {
            return Manager.GetString(StringTable.Entry474(), resourceCulture);
        }

        public static string Text348() {
            return Manager.GetString(StringTable.Entry475(), resourceCulture);
        }

        public static string Text349() {
            return Manager.GetString(StringTable.Entry476(), resourceCulture);
        }

        public static string Text350() {
            return Manager.GetString(StringTable.Entry477(), resourceCulture);
        }

        public static string Text351() {
            return Manager.GetString(StringTable.Entry478(), resourceCulture);
        }

        public static string Text352() {
            return Manager.GetString(StringTable.Entry479(), resourceCulture);
        }

        public static string Text353() {
            return Manager.GetString(StringTable.Entry480(), resourceCulture);
        }

        public static string Text354() {
            return Manager.GetString(StringTable.Entry481(), resourceCulture);
        }

        public static string Text355() {
            return Manager.GetString(StringTable.Entry482(), resourceCulture);
        }

        public static string Text356() {
            return Manager.GetString(StringTable.Entry483(), resourceCulture);
        }

        public static string Text357() {
            return Manager.GetString(StringTable.Entry484(), resourceCulture);
        }

        public static string Text358() {
            return Manager.GetString(StringTable.Entry485(), resourceCulture);
        }

        public static string Text359() {
            return Manager.GetString(StringTable.Entry486(), resourceCulture);
        }

        public static string Text360() {
            return Manager.GetString(StringTable.Entry487(), resourceCulture);
        }

        public static string Text361() {
            return Manager.GetString(StringTable.Entry488(), resourceCulture);
        }

        public static string Text362() {
            return Manager.GetString(StringTable.Entry489(), resourceCulture);
        }

        public static string Text363() {
            return Manager.GetString(StringTable.Entry490(), resourceCulture);
        }

        public static string Text364() {
            return Manager.GetString(StringTable.Entry491(), resourceCulture);
        }

        public static string Text365() {
            return Manager.GetString(StringTable.Entry492(), resourceCulture);
        }

        public static string Text366() {
            return Manager.GetString(StringTable.Entry493(), resourceCulture);
        }

        public static string Text367() {
            return Manager.GetString(StringTable.Entry494(), resourceCulture);
        }

        public static string Text368() {
            return Manager.GetString(StringTable.Entry495(), resourceCulture);
        }

        public static string Text369() {
            return Manager.GetString(StringTable.Entry496(), resourceCulture);
        }

        public static string Text370() {
            return Manager.GetString(StringTable.Entry497(), resourceCulture);
        }

        public static string Text371() {
            return Manager.GetString(StringTable.Entry498(), resourceCulture);
        }

        public static string Text372() {
            return Manager.GetString(StringTable.Entry499(), resourceCulture);
        }

        public static string Text373() {
            return Manager.GetString(StringTable.Entry500(), resourceCulture);
        }

        public static string Text374() {
            return Manager.GetString(StringTable.Entry501(), resourceCulture);
        }

        public static string Text375() {
            return Manager.GetString(StringTable.Entry502(), resourceCulture);
        }

        public static string Text376() {
            return Manager.GetString(StringTable.Entry503(), resourceCulture);
        }

        public static string Text377() {
            return Manager.GetString(StringTable.Entry504(), resourceCulture);
        }

        public static string Text378() {
            return Manager.GetString(StringTable.Entry505(), resourceCulture);
        }

        public static string Text379() {
            return Manager.GetString(StringTable.Entry506(), resourceCulture);
        }

        public static string Text380() {
            return Manager.GetString(StringTable.Entry507(), resourceCulture);
        }

        public static string Text381() {
            return Manager.GetString(StringTable.Entry508(), resourceCulture);
        }

        public static string Text382() {
            return Manager.GetString(StringTable.Entry509(), resourceCulture);
        }

        public static string Text383() {
            return Manager.GetString(StringTable.Entry510(), resourceCulture);
        }

        public static string Text384() {
            return Manager.GetString(StringTable.Entry511(), resourceCulture);
        }

        public static string Text385() {
            return Manager.GetString(StringTable.Entry512(), resourceCulture);
        }

        public static string Text386() {
            return Manager.GetString(StringTable.Entry513(), resourceCulture);
        }

        public static string Text387() {
            return Manager.GetString(StringTable.Entry514(), resourceCulture);
        }

        public static string Text388() {
            return Manager.GetString(StringTable.Entry515(), resourceCulture);
        }

        public static string Text389() {
            return Manager.GetString(StringTable.Entry516(), resourceCulture);
        }

        public static string Text390() {
            return Manager.GetString(StringTable.Entry517(), resourceCulture);
        }

        public static string Text391() {
            return Manager.GetString(StringTable.Entry518(), resourceCulture);
        }

        public static string Text392() {
            return Manager.GetString(StringTable.Entry519(), resourceCulture);
        }

        public static string Text393() {
            return Manager.GetString(StringTable.Entry520(), resourceCulture);
        }

        public static string Text394() {
            return Manager.GetString(StringTable.Entry521(), resourceCulture);
        }

        public static string Text395() {
            return Manager.GetString(StringTable.Entry522(), resourceCulture);
        }

        public static string Text396() {
            return Manager.GetString(StringTable.Entry523(), resourceCulture);
        }

        public static string Text397() {
            return Manager.GetString(StringTable.Entry524(), resourceCulture);
        }

        public static string Text398() {
            return Manager.GetString(StringTable.Entry525(), resourceCulture);
        }

        public static string Text399() {
            return Manager.GetString(StringTable.Entry526(), resourceCulture);
        }

        public static string Text400() {
            return Manager.GetString(StringTable.Entry527(), resourceCulture);
        }

        public static string Text401() {
            return Manager.GetString(StringTable.Entry528(), resourceCulture);
        }

        public static string Text402() {
            return Manager.GetString(StringTable.Entry529(), resourceCulture);
        }

        public static string Text403() {
            return Manager.GetString(StringTable.Entry530(), resourceCulture);
        }

        public static string Text404() {
            return Manager.GetString(StringTable.Entry531(), resourceCulture);
        }

        public static string Text405() {
            return Manager.GetString(StringTable.Entry532(), resourceCulture);
        }

        public static string Text406() {
            return Manager.GetString(StringTable.Entry533(), resourceCulture);
        }

        public static string Text407() {
            return Manager.GetString(StringTable.Entry534(), resourceCulture);
        }

        public static string Text408() {
            return Manager.GetString(StringTable.Entry535(), resourceCulture);
        }

        public static string Text409() {
            return Manager.GetString(StringTable.Entry536(), resourceCulture);
        }

        public static string Text410() {
            return Manager.GetString(StringTable.Entry537(), resourceCulture);
        }

        public static string Text411() {
            return Manager.GetString(StringTable.Entry538(), resourceCulture);
        }

        public static string Text412() {
            return Manager.GetString(StringTable.Entry539(), resourceCulture);
        }

        public static string Text413() {
            return Manager.GetString(StringTable.Entry540(), resourceCulture);
        }

        public static string Text414() {
            return Manager.GetString(StringTable.Entry541(), resourceCulture);
        }

        public static string Text415() {
            return Manager.GetString(StringTable.Entry542(), resourceCulture);
        }

        public static string Text416() {
            return Manager.GetString(StringTable.Entry543(), resourceCulture);
        }

        public static string @as() {
            return Manager.GetString(StringTable.Entry544(), resourceCulture);
        }

        public static string Bl() {
            return Manager.GetString(StringTable.Entry545(), resourceCulture);
        }

        public static string Bm() {
            return Manager.GetString(StringTable.Entry546(), resourceCulture);
        }

        public static string Bw() {
            return Manager.GetString(StringTable.Entry547(), resourceCulture);
        }

        public static string CP() {
            return Manager.GetString(StringTable.Entry548(), resourceCulture);
        }

        public static string Cb() {
            return Manager.GetString(StringTable.Entry549(), resourceCulture);
        }

        public static string Cr() {
            return Manager.GetString(StringTable.Entry550(), resourceCulture);
        }

        public static string Cx() {
            return Manager.GetString(StringTable.Entry551(), resourceCulture);
        }

        public static string DN() {
            return Manager.GetString(StringTable.Entry552(), resourceCulture);
        }

        public static string DO() {
            return Manager.GetString(StringTable.Entry553(), resourceCulture);
        }

        public static string DT() {
            return Manager.GetString(StringTable.Entry554(), resourceCulture);
        }

        public static string DV() {
            return Manager.GetString(StringTable.Entry555(), resourceCulture);
        }

        public static string Dn() {
            return Manager.GetString(StringTable.Entry556(), resourceCulture);
        }

        public static string E() {
            return Manager.GetString(StringTable.Entry557(), resourceCulture);
        }

        public static string G() {
            return Manager.GetString(StringTable.Entry558(), resourceCulture);
        }

        public static string H() {
            return Manager.GetString(StringTable.Entry559(), resourceCulture);
        }

        public static string X() {
            return Manager.GetString(StringTable.Entry560(), resourceCulture);
        }

        public static string aD() {
            return Manager.GetString(StringTable.Entry561(), resourceCulture);
        }

        public static string aE() {
            return Manager.GetString(StringTable.Entry562(), resourceCulture);
        }

        public static string aP() {
            return Manager.GetString(StringTable.Entry563(), resourceCulture);
        }

        public static string aQ() {
            return Manager.GetString(StringTable.Entry564(), resourceCulture);
        }

        public static string aR() {
            return Manager.GetString(StringTable.Entry565(), resourceCulture);
        }

        public static string aS() {
            return Manager.GetString(StringTable.Entry566(), resourceCulture);
        }

        public static string aV() {
            return Manager.GetString(StringTable.Entry567(), resourceCulture);
        }

        public static string ad() {
            return Manager.GetString(StringTable.Entry568(), resourceCulture);
        }

        public static string ag() {
            return Manager.GetString(StringTable.Entry569(), resourceCulture);
        }

        public static string an() {
            return Manager.GetString(StringTable.Entry570(), resourceCulture);
        }

        public static string ap() {
            return Manager.GetString(StringTable.Entry571(), resourceCulture);
        }

        public static string aq() {
            return Manager.GetString(StringTable.Entry572(), resourceCulture);
        }

        public static string ar() {
            return Manager.GetString(StringTable.Entry573(), resourceCulture);
        }

        public static string az() {
            return Manager.GetString(StringTable.Entry574(), resourceCulture);
        }

        public static string bY() {
            return Manager.GetString(StringTable.Entry575(), resourceCulture);
        }

        public static string bi() {
            return Manager.GetString(StringTable.Entry576(), resourceCulture);
        }

        public static string bp() {
            return Manager.GetString(StringTable.Entry577(), resourceCulture);
        }

        public static string br() {
            return Manager.GetString(StringTable.Entry578(), resourceCulture);
        }

        public static string bu() {
            return Manager.GetString(StringTable.Entry579(), resourceCulture);
        }

        public static string bx() {
            return Manager.GetString(StringTable.Entry580(), resourceCulture);
        }

        public static string cD() {
            return Manager.GetString(StringTable.Entry581(), resourceCulture);
        }

        public static string cg() {
            return Manager.GetString(StringTable.Entry582(), resourceCulture);
        }

        public static string ck() {
            return Manager.GetString(StringTable.Entry583(), resourceCulture);
        }

        public static string cr() {
            return Manager.GetString(StringTable.Entry584(), resourceCulture);
        }

        public static string cv() {
            return Manager.GetString(StringTable.Entry585(), resourceCulture);
        }

        public static string d() {
            return Manager.GetString(StringTable.Entry586(), resourceCulture);
        }

        public static string e() {
            return Manager.GetString(StringTable.Entry587(), resourceCulture);
        }

        public static string f() {
            return Manager.GetString(StringTable.Entry588(), resourceCulture);
        }

        public static string g() {
            return Manager.GetString(StringTable.Entry589(), resourceCulture);
        }

        public static string BlobImportFilter() {
            return Manager.GetString("BlobImportFilter", resourceCulture);
        }

        public static string GetCertificateMissing() {
            return Manager.GetString("GetCertificateMissing", resourceCulture);
        }

        public static string GetCsrFailed() {
            return Manager.GetString("GetCsrFailed", resourceCulture);
        }

        public static string GetCsrSubmitted() {
            return Manager.GetString("GetCsrSubmitted", resourceCulture);
        }

        public static string GetEnvPath() {
            return Manager.GetString("GetEnvPath", resourceCulture);
        }

        public static string GetKemUpgradeCompleted() {
            return Manager.GetString("GetKemUpgradeCompleted", resourceCulture);
        }

        public static string GetKemUpgradeMessage() {
            return Manager.GetString("GetKemUpgradeMessage", resourceCulture);
        }

        public static string GetKemUpgradeTitle() {
            return Manager.GetString("GetKemUpgradeTitle", resourceCulture);
        }

        public static string GetRemoveFileRole() {
            return Manager.GetString("GetRemoveFileRole", resourceCulture);
        }

        public static string GetSigningUpgradeMessage() {
            return Manager.GetString("GetSigningUpgradeMessage", resourceCulture);
        }

        public static string GetSigningUpgradeTitle() {
            return Manager.GetString("GetSigningUpgradeTitle", resourceCulture);
        }

        public static string GroupStatusKeyLoaded() {
            return Manager.GetString("GroupStatusKeyLoaded", resourceCulture);
        }

        public static string GroupStatusKeyRegistered() {
            return Manager.GetString("GroupStatusKeyRegistered", resourceCulture);
        }

        public static string GroupStatusPending() {
            return Manager.GetString("GroupStatusPending", resourceCulture);
        }

        public static string KeysLoadedStatus() {
            return Manager.GetString("KeysLoadedStatus", resourceCulture);
        }

        public static string KeysNotLoadedStatus() {
            return Manager.GetString("KeysNotLoadedStatus", resourceCulture);
        }

        public static string NextcloudGatewayUnavailable() {
            return Manager.GetString("NextcloudGatewayUnavailable", resourceCulture);
        }

        public static string NextcloudServerApprovalMessage() {
            return Manager.GetString("NextcloudServerApprovalMessage", resourceCulture);
        }

        public static string PairingBrowserMessage() {
            return Manager.GetString("PairingBrowserMessage", resourceCulture);
        }

        public static string PairingWaitingMessage() {
            return Manager.GetString("PairingWaitingMessage", resourceCulture);
        }

        public static string PlatformTrustMessage() {
            return Manager.GetString("PlatformTrustMessage", resourceCulture);
        }

        public static string Recipients_FileName() {
            return Manager.GetString("Recipients_FileName", resourceCulture);
        }

        public static string SomeKeysNotLoadedNotice() {
            return Manager.GetString("SomeKeysNotLoadedNotice", resourceCulture);
        }

        public static string ActiveSessions {
            get {
                return Manager.GetString("ActiveSessions", resourceCulture);
            }
        }

        public static string AddMailLabel {
            get {
                return Manager.GetString("AddMailLabel", resourceCulture);
            }
        }

        public static string Approve {
            get {
                return Manager.GetString("Approve", resourceCulture);
            }
        }

        public static string ButtonForget {
            get {
                return Manager.GetString("ButtonForget", resourceCulture);
            }
        }

        public static string Cancel {
            get {
                return Manager.GetString("Cancel", resourceCulture);
            }
        }

        public static string CancelText {
            get {
                return Manager.GetString("CancelText", resourceCulture);
            }
        }

        public static string CertifRequestPendingMessage {
            get {
                return Manager.GetString("CertifRequestPendingMessage", resourceCulture);
            }
        }

        public static string CertifRequestSentMessage {
            get {
                return Manager.GetString("CertifRequestSentMessage", resourceCulture);
            }
        }

        public static string CertifRequestSentTitle {
            get {
                return Manager.GetString("CertifRequestSentTitle", resourceCulture);
            }
        }

        public static string ClientApprovalTitle {
            get {
                return Manager.GetString("ClientApprovalTitle", resourceCulture);
            }
        }

        public static string ClientApprovalWorkspaceLabel {
            get {
                return Manager.GetString("ClientApprovalWorkspaceLabel", resourceCulture);
            }
        }

        public static string Close {
            get {
                return Manager.GetString("Close", resourceCulture);
            }
        }

        public static string Confirm {
            get {
                return Manager.GetString("Confirm", resourceCulture);
            }
        }

        public static string ConfirmButton {
            get {
                return Manager.GetString("ConfirmButton", resourceCulture);
            }
        }

        public static string ConfirmEmailWatermark {
            get {
                return Manager.GetString("ConfirmEmailWatermark", resourceCulture);
            }
        }

        public static string ConfirmMinimizedMessage {
            get {
                return Manager.GetString("ConfirmMinimizedMessage", resourceCulture);
            }
        }

        public static string ConfirmMinimizedTitle {
            get {
                return Manager.GetString("ConfirmMinimizedTitle", resourceCulture);
            }
        }

        public static string ConnectClientDescription {
            get {
                return Manager.GetString("ConnectClientDescription", resourceCulture);
            }
        }

        public static string ConnectClientTitle {
            get {
                return Manager.GetString("ConnectClientTitle", resourceCulture);
            }
        }

        public static string ContactMailsHeader {
            get {
                return Manager.GetString("ContactMailsHeader", resourceCulture);
            }
        }

        public static string ContactNameLabel {
            get {
                return Manager.GetString("ContactNameLabel", resourceCulture);
            }
        }

        public static string ContactNoteLabel {
            get {
                return Manager.GetString("ContactNoteLabel", resourceCulture);
            }
        }

        public static string ContactPhoneLabel {
            get {
                return Manager.GetString("ContactPhoneLabel", resourceCulture);
            }
        }

        public static string ContactTitle {
            get {
                return Manager.GetString("ContactTitle", resourceCulture);
            }
        }

        public static string Copied {
            get {
                return Manager.GetString("Copied", resourceCulture);
            }
        }

        public static string Copy {
            get {
                return Manager.GetString("Copy", resourceCulture);
            }
        }

        public static string CopyAddress {
            get {
                return Manager.GetString("CopyAddress", resourceCulture);
            }
        }

        public static string CopyButton {
            get {
                return Manager.GetString("CopyButton", resourceCulture);
            }
        }

        public static string DeleteConfirmEnd {
            get {
                return Manager.GetString("DeleteConfirmEnd", resourceCulture);
            }
        }

        public static string DeleteConfirmStart {
            get {
                return Manager.GetString("DeleteConfirmStart", resourceCulture);
            }
        }

        public static string DeleteFolderText {
            get {
                return Manager.GetString("DeleteFolderText", resourceCulture);
            }
        }

        public static string Description {
            get {
                return Manager.GetString("Description", resourceCulture);
            }
        }

        public static string DisconnectButton {
            get {
                return Manager.GetString("DisconnectButton", resourceCulture);
            }
        }

        public static string DontShowAgain {
            get {
                return Manager.GetString("DontShowAgain", resourceCulture);
            }
        }

        public static string EmailWatermark {
            get {
                return Manager.GetString("EmailWatermark", resourceCulture);
            }
        }

        public static string EmptyFieldError {
            get {
                return Manager.GetString("EmptyFieldError", resourceCulture);
            }
        }

        public static string End {
            get {
                return Manager.GetString("End", resourceCulture);
            }
        }

        public static string EnterPasswordMessage {
            get {
                return Manager.GetString("EnterPasswordMessage", resourceCulture);
            }
        }

        public static string EnterPasswordTitle {
            get {
                return Manager.GetString("EnterPasswordTitle", resourceCulture);
            }
        }

        public static string ErrorEmailEmptyText {
            get {
                return Manager.GetString("ErrorEmailEmptyText", resourceCulture);
            }
        }

        public static string ErrorMailText {
            get {
                return Manager.GetString("ErrorMailText", resourceCulture);
            }
        }

        public static string ExportContactAction {
            get {
                return Manager.GetString("ExportContactAction", resourceCulture);
            }
        }

        public static string ExportContactActionAlternative {
            get {
                return Manager.GetString("ExportContactActionAlternative", resourceCulture);
            }
        }

        public static string ExportContactTitle {
            get {
                return Manager.GetString("ExportContactTitle", resourceCulture);
            }
        }

        public static string ExportContactTitleAlternative {
            get {
                return Manager.GetString("ExportContactTitleAlternative", resourceCulture);
            }
        }

        public static string FolderOptionText {
            get {
                return Manager.GetString("FolderOptionText", resourceCulture);
            }
        }

        public static string ForgotPasswordLink {
            get {
                return Manager.GetString("ForgotPasswordLink", resourceCulture);
            }
        }

        public static string GetBackAccountDescription {
            get {
                return Manager.GetString("GetBackAccountDescription", resourceCulture);
            }
        }

        public static string GetBackAccountTitle {
            get {
                return Manager.GetString("GetBackAccountTitle", resourceCulture);
            }
        }

        public static string GroupsLabel {
            get {
                return Manager.GetString("GroupsLabel", resourceCulture);
            }
        }

        public static string GroupsTitle {
            get {
                return Manager.GetString("GroupsTitle", resourceCulture);
            }
        }

        public static string GroupsUnavailable {
            get {
                return Manager.GetString("GroupsUnavailable", resourceCulture);
            }
        }

        public static string HeaderName {
            get {
                return Manager.GetString("HeaderName", resourceCulture);
            }
        }

        public static string HeaderPermission {
            get {
                return Manager.GetString("HeaderPermission", resourceCulture);
            }
        }

        public static string HeaderStatus {
            get {
                return Manager.GetString("HeaderStatus", resourceCulture);
            }
        }

        public static string HintMessage {
            get {
                return Manager.GetString("HintMessage", resourceCulture);
            }
        }

        public static string HintTitle {
            get {
                return Manager.GetString("HintTitle", resourceCulture);
            }
        }

        public static string InvalidEmailError {
            get {
                return Manager.GetString("InvalidEmailError", resourceCulture);
            }
        }

        public static string InvalidPhoneNumber {
            get {
                return Manager.GetString("InvalidPhoneNumber", resourceCulture);
            }
        }

        public static string IssuedAtFormat {
            get {
                return Manager.GetString("IssuedAtFormat", resourceCulture);
            }
        }

        public static string KeySecretWatermark {
            get {
                return Manager.GetString("KeySecretWatermark", resourceCulture);
            }
        }

        public static string KeyUpgradeExplanation {
            get {
                return Manager.GetString("KeyUpgradeExplanation", resourceCulture);
            }
        }

        public static string LoadGroupKeys {
            get {
                return Manager.GetString("LoadGroupKeys", resourceCulture);
            }
        }

        public static string MenuDockedTitle {
            get {
                return Manager.GetString("MenuDockedTitle", resourceCulture);
            }
        }

        public static string MenuFourthTitle {
            get {
                return Manager.GetString("MenuFourthTitle", resourceCulture);
            }
        }

        public static string MenuSecondTitle {
            get {
                return Manager.GetString("MenuSecondTitle", resourceCulture);
            }
        }

        public static string MenuThirdTitle {
            get {
                return Manager.GetString("MenuThirdTitle", resourceCulture);
            }
        }

        public static string NextButton {
            get {
                return Manager.GetString("NextButton", resourceCulture);
            }
        }

        public static string NextcloudClientsDescription {
            get {
                return Manager.GetString("NextcloudClientsDescription", resourceCulture);
            }
        }

        public static string NextcloudClientsTitle {
            get {
                return Manager.GetString("NextcloudClientsTitle", resourceCulture);
            }
        }

        public static string Nuage {
            get {
                return Manager.GetString("Nuage", resourceCulture);
            }
        }

        public static string PasswordWatermark {
            get {
                return Manager.GetString("PasswordWatermark", resourceCulture);
            }
        }

        public static string PermissionEdit {
            get {
                return Manager.GetString("PermissionEdit", resourceCulture);
            }
        }

        public static string PermissionOwner {
            get {
                return Manager.GetString("PermissionOwner", resourceCulture);
            }
        }

        public static string PermissionView {
            get {
                return Manager.GetString("PermissionView", resourceCulture);
            }
        }

        public static string RemoveAccess {
            get {
                return Manager.GetString("RemoveAccess", resourceCulture);
            }
        }

        public static string Save {
            get {
                return Manager.GetString("Save", resourceCulture);
            }
        }

        public static string SearchRecipients {
            get {
                return Manager.GetString("SearchRecipients", resourceCulture);
            }
        }

        public static string SendText {
            get {
                return Manager.GetString("SendText", resourceCulture);
            }
        }

        public static string SessionExpiryFormat {
            get {
                return Manager.GetString("SessionExpiryFormat", resourceCulture);
            }
        }

        public static string SignIn {
            get {
                return Manager.GetString("SignIn", resourceCulture);
            }
        }

        public static string SignedInDevice {
            get {
                return Manager.GetString("SignedInDevice", resourceCulture);
            }
        }

        public static string Title {
            get {
                return Manager.GetString("Title", resourceCulture);
            }
        }

        public static string TooltipGroup {
            get {
                return Manager.GetString("TooltipGroup", resourceCulture);
            }
        }

        public static string TooltipGroupInfo {
            get {
                return Manager.GetString("TooltipGroupInfo", resourceCulture);
            }
        }

        public static string TooltipPending {
            get {
                return Manager.GetString("TooltipPending", resourceCulture);
            }
        }

        public static string TooltipSynced {
            get {
                return Manager.GetString("TooltipSynced", resourceCulture);
            }
        }

        public static string Upgrade {
            get {
                return Manager.GetString("Upgrade", resourceCulture);
            }
        }

        public static string WrongPasswordMessage {
            get {
                return Manager.GetString("WrongPasswordMessage", resourceCulture);
            }
        }

        public static string integrated {
            get {
                return Manager.GetString("integrated", resourceCulture);
            }
        }

        public static string momMsg {
            get {
                return Manager.GetString("momMsg", resourceCulture);
            }
        }

        public static string offline {
            get {
                return Manager.GetString("offline", resourceCulture);
            }
        }

        public static string offlineMsg {
            get {
                return Manager.GetString("offlineMsg", resourceCulture);
            }
        }

        public static string ok {
            get {
                return Manager.GetString("ok", resourceCulture);
            }
        }

        public static string option1 {
            get {
                return Manager.GetString("option1", resourceCulture);
            }
        }

        public static string option1msg {
            get {
                return Manager.GetString("option1msg", resourceCulture);
            }
        }

        public static string option1tip {
            get {
                return Manager.GetString("option1tip", resourceCulture);
            }
        }

        public static string option1tipmsg {
            get {
                return Manager.GetString("option1tipmsg", resourceCulture);
            }
        }

        public static string option1warn {
            get {
                return Manager.GetString("option1warn", resourceCulture);
            }
        }

        public static string option1warnmsg {
            get {
                return Manager.GetString("option1warnmsg", resourceCulture);
            }
        }

        // Resource names are case-insensitive, so "title" cannot stand next to "Title"; this offline popup title reads OfflineTitle.
        public static string title {
            get {
                return Manager.GetString("OfflineTitle", resourceCulture);
            }
        }

        public static string VerifyAccount {
            get {
                return Manager.GetString("VerifyAccount", resourceCulture);
            }
        }

        public static string CertificationInformationMessage {
            get {
                return Manager.GetString("CertificationInformationMessage", resourceCulture);
            }
        }

        public static string DownloadFolderLabel {
            get {
                return Manager.GetString("DownloadFolderLabel", resourceCulture);
            }
        }

        public static string LanguageLabel {
            get {
                return Manager.GetString("LanguageLabel", resourceCulture);
            }
        }

        public static string InactivityTimeoutLabel {
            get {
                return Manager.GetString("InactivityTimeoutLabel", resourceCulture);
            }
        }

        public static string CustomGoogleKeyTitle {
            get {
                return Manager.GetString("CustomGoogleKeyTitle", resourceCulture);
            }
        }

        public static string AddCustomKey {
            get {
                return Manager.GetString("AddCustomKey", resourceCulture);
            }
        }

        public static string DeleteCustomKey {
            get {
                return Manager.GetString("DeleteCustomKey", resourceCulture);
            }
        }

        public static string CustomKeyTutorial {
            get {
                return Manager.GetString("CustomKeyTutorial", resourceCulture);
            }
        }

        public static string CustomGoogleClientIdLabel {
            get {
                return Manager.GetString("CustomGoogleClientIdLabel", resourceCulture);
            }
        }

        public static string CustomGoogleClientSecretLabel {
            get {
                return Manager.GetString("CustomGoogleClientSecretLabel", resourceCulture);
            }
        }

        public static string EditProfile {
            get {
                return Manager.GetString("EditProfile", resourceCulture);
            }
        }

        public static string CertificateValidityFormat {
            get {
                return Manager.GetString("CertificateValidityFormat", resourceCulture);
            }
        }

        public static string SignOut {
            get {
                return Manager.GetString("SignOut", resourceCulture);
            }
        }

        public static string AddDrive {
            get {
                return Manager.GetString("AddDrive", resourceCulture);
            }
        }

        public static string ExportAccount {
            get {
                return Manager.GetString("ExportAccount", resourceCulture);
            }
        }

        public static string ImportAccount {
            get {
                return Manager.GetString("ImportAccount", resourceCulture);
            }
        }

        public static string ChangePassword {
            get {
                return Manager.GetString("ChangePassword", resourceCulture);
            }
        }

        public static string SaveAccountOnServer {
            get {
                return Manager.GetString("SaveAccountOnServer", resourceCulture);
            }
        }

        public static string MoveAccount {
            get {
                return Manager.GetString("MoveAccount", resourceCulture);
            }
        }

        public static string LockAccount {
            get {
                return Manager.GetString("LockAccount", resourceCulture);
            }
        }

        public static string AccountTitle {
            get {
                return Manager.GetString("AccountTitle", resourceCulture);
            }
        }

        public static string WelcomeTitle {
            get {
                return Manager.GetString("WelcomeTitle", resourceCulture);
            }
        }

        public static string CreateAccount {
            get {
                return Manager.GetString("CreateAccount", resourceCulture);
            }
        }

        public static string MoveFromDevice {
            get {
                return Manager.GetString("MoveFromDevice", resourceCulture);
            }
        }

        public static string VerifyPasswordWatermark {
            get {
                return Manager.GetString("VerifyPasswordWatermark", resourceCulture);
            }
        }

        public static string PasswordsDiffer {
            get {
                return Manager.GetString("PasswordsDiffer", resourceCulture);
            }
        }

        public static string AcceptTerms {
            get {
                return Manager.GetString("AcceptTerms", resourceCulture);
            }
        }

        public static string TimeoutMessage {
            get {
                return Manager.GetString("TimeoutMessage", resourceCulture);
            }
        }

        public static string Reconnect {
            get {
                return Manager.GetString("Reconnect", resourceCulture);
            }
        }

        public static string LostKeyMessage {
            get {
                return Manager.GetString("LostKeyMessage", resourceCulture);
            }
        }

        public static string RecoverAccount {
            get {
                return Manager.GetString("RecoverAccount", resourceCulture);
            }
        }

        public static string TwoKeysMessage {
            get {
                return Manager.GetString("TwoKeysMessage", resourceCulture);
            }
        }

        public static string UpdateMessage {
            get {
                return Manager.GetString("UpdateMessage", resourceCulture);
            }
        }

        public static string KeyUpgradeResaveMessage {
            get {
                return Manager.GetString("KeyUpgradeResaveMessage", resourceCulture);
            }
        }

        public static string AddContact {
            get {
                return Manager.GetString("AddContact", resourceCulture);
            }
        }

        public static string MyDocumentsFilter {
            get {
                return Manager.GetString("MyDocumentsFilter", resourceCulture);
            }
        }

        public static string SharedDocumentsFilter {
            get {
                return Manager.GetString("SharedDocumentsFilter", resourceCulture);
            }
        }

        public static string NewFolder {
            get {
                return Manager.GetString("NewFolder", resourceCulture);
            }
        }

        public static string UploadFiles {
            get {
                return Manager.GetString("UploadFiles", resourceCulture);
            }
        }

        public static string Download {
            get {
                return Manager.GetString("Download", resourceCulture);
            }
        }

        public static string SaveAs {
            get {
                return Manager.GetString("SaveAs", resourceCulture);
            }
        }

        public static string Encrypt {
            get {
                return Manager.GetString("Encrypt", resourceCulture);
            }
        }

        public static string Decrypt {
            get {
                return Manager.GetString("Decrypt", resourceCulture);
            }
        }

        public static string EncryptFor {
            get {
                return Manager.GetString("EncryptFor", resourceCulture);
            }
        }

        public static string Share {
            get {
                return Manager.GetString("Share", resourceCulture);
            }
        }

        public static string Rename {
            get {
                return Manager.GetString("Rename", resourceCulture);
            }
        }

        public static string Cut {
            get {
                return Manager.GetString("Cut", resourceCulture);
            }
        }

        public static string Paste {
            get {
                return Manager.GetString("Paste", resourceCulture);
            }
        }

        public static string ChangeView {
            get {
                return Manager.GetString("ChangeView", resourceCulture);
            }
        }

        public static string ModifiedHeader {
            get {
                return Manager.GetString("ModifiedHeader", resourceCulture);
            }
        }

        public static string SizeHeader {
            get {
                return Manager.GetString("SizeHeader", resourceCulture);
            }
        }

        public static string PlatformTrustTitle {
            get {
                return Manager.GetString("PlatformTrustTitle", resourceCulture);
            }
        }

        public static string PlatformTrustCancel {
            get {
                return Manager.GetString("PlatformTrustCancel", resourceCulture);
            }
        }

        public static string PlatformTrustConfirm {
            get {
                return Manager.GetString("PlatformTrustConfirm", resourceCulture);
            }
        }
    }
}
