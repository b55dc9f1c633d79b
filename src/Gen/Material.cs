using System;
using DALVITIX;
using Autodesk.Revit.DB;
namespace Gen
{
    /// <summary>
    /// Gen Material정보
    /// </summary>
    class Material : IComparable
    {
        /// <summary>
        /// This is an absolute tolerance, not a relative one. For an elasticity near 2.0e11 only
        /// differences under 1e-10 count as equal, so large values in effect must match exactly.
        /// </summary>
        private const double PRECISION = 1E-10;

        public int iMAT;//<-필수 입력
        public MaterialType type;//<-필수 입력 TYPE = STEEL, CONC
        public string mName;//<-필수 입력


        public double spHeat;		//기본값 0
        public double heatCo;		        //기본값 0


        public string Plast;		//""
        public char tUnit; //기본값 'C'
        public bool bMass; //Mass를 모델에 고려하여 입력 YES or NO//기본값 NO
        /// <summary>
        /// Matches the [DATA] selector of *MATERIAL: 1 for a database grade, 2 for user values.
        /// Only the USER_MAT constructor sets 2.
        /// </summary>
        public int dataOption; //기본값 1

        public string DB;   //<DB = KS01~KS17 KSCE-ASD05 MKS01ST-MKS13ST MKS01CN-MKS21CN 
        // KS98G301-KST(CLASS 1~3) DGS.W-06  DGS.M-06  DGS.C-06  DIN1045  DIN1045-1.38>
        public string name;		//<NAME = user defined field>


        // USER_MAT data
        public double elast;	//ELAST(Modulus of elasticity) = Elasticity, Steel(Conc)//기본값 0
        public double poisn;	//POISN(Poison's ratio) = Poisson's ratio, Steel(0.28) 기본값 0
        public double thermal;	//THERMAL(Coeff. of linear thermal expansion) = Thermal Conductivity, Steel(0.000012(10e-6)) 기본값 0
        public double den;	//DEN(Specific Mass) = Weight Density, Steel(Conc) 기본값 0
        /// <summary>
        /// None of the constructors derives mass from den. It stays 0 unless it is copied from
        /// another material.
        /// </summary>
        public double mass; //MASS(Mass Density) = Weight Density/9.80665 기준 0

        public double Ex;
        public double Ey;
        public double Ez;
        public double Tx;
        public double Ty;
        public double Tz;
        public double Sxy;
        public double Sxz;
        public double Syz;
        public double Pxy;
        public double Pxz;
        public double Pyz;

        public double fu;		//FU		 =(tensile strength, Steel, Conc) 기본값 325N/mm^2 = 3.25T/cm^2
        public double fy;		//FY			=(tensile limit strength, Steel)	   기본값 235N/mm^2 = 2.35T/cm^2
        public double fc;		//FC		  =(compression limit strength, Concrete) 기본값 21N/mm^2 = 0.21T/cm^2

        public MemberStatus m_flag;
        public double damp; 

        // Grade
        public Material()
        {

            iMAT = 0;
            type = MaterialType.CONC;
            mName = "";

            spHeat = 0;		//기본값 0
            heatCo = 0;		        //기본값 0

            bMass = false; //Mass를 모델에 고려하여 입력 YES or NO//기본값 NO				

            DB = "";   //<DB = KS01~KS17 KSCE-ASD05 MKS01ST-MKS13ST MKS01CN-MKS21CN 
            // KS98G301-KST(CLASS 1~3) DGS.W-06  DGS.M-06  DGS.C-06  DIN1045  DIN1045-1.38>
            name = "";		//<NAME = user defined field>
            Plast = "";		//""
            tUnit = 'C'; //기본값 'C'
            dataOption = 1; //기본값 1

            elast = 0;	//ELAST(Modulus of elasticity) = Elasticity, Steel(Conc)//기본값 0
            poisn = 0;	//POISN(Poison's ratio) = Poisson's ratio, Steel(0.28) 기본값 0
            thermal = 0;	//THERMAL(Coeff. of linear thermal expansion) = Thermal Conductivity, Steel(0.000012(10e-6)) 기본값 0
            den = 0;	//DEN(Specific Mass) = Weight Density, Steel(Conc) 기본값 0
            mass = 0; //MASS(Mass Density) = Weight Density/9.80665 기준 0

            Ex = 0;	//기본값 0
            Ey = 0;	//기본값 0
            Ez = 0;	//기본값 0
            Tx = 0;	//기본값 0
            Ty = 0;	//기본값 0
            Tz = 0;	//기본값 0
            Sxy = 0;	//기본값 0
            Sxz = 0;	//기본값 0
            Syz = 0;	//기본값 0
            Pxy = 0;	//기본값 0
            Pxz = 0;	//기본값 0
            Pyz = 0;	//기본값 0

            fu = 0;		//FU		 =(tensile strength, Steel, Conc) 기본값 325N/mm^2 = 3.25T/cm^2
            fy = 0;		//FY			=(tensile limit strength, Steel)	   기본값 235N/mm^2 = 2.35T/cm^2
            fc = 0;		//FC		  =(compression limit strength, Concrete) 기본값 21N/mm^2 = 0.21T/cm^2

            m_flag = MemberStatus.Original;
            damp = 0;
        }
        
        // for getting material number from
        // the database for Grade
        public Material(int iMAT, MaterialType type, string mName, double spHeat, double heatCo, bool bMass, string DB, string name)
        {
            this.iMAT = iMAT;
            this.type = type;
            this.mName = mName;

            this.spHeat = spHeat;
            this.heatCo = heatCo;

            this.bMass = bMass;

            this.DB = DB;
            this.name = name;

            // Ex through Pyz are not assigned here, so they keep the field default 0.
            Plast = "";		//""
            tUnit = 'C'; //기본값 'C'
            dataOption = 1; //기본값 1

            elast = 0;	//ELAST(Modulus of elasticity) = Elasticity, Steel(Conc)//기본값 0
            poisn = 0;	//POISN(Poison's ratio) = Poisson's ratio, Steel(0.28) 기본값 0
            thermal = 0;	//THERMAL(Coeff. of linear thermal expansion) = Thermal Conductivity, Steel(0.000012(10e-6)) 기본값 0
            den = 0;	//DEN(Specific Mass) = Weight Density, Steel(Conc) 기본값 0
            mass = 0; //MASS(Mass Density) = Weight Density/9.80665 기준 0

            fu = 0;		//FU		 =(tensile strength, Steel, Conc) 기본값 325N/mm^2 = 3.25T/cm^2
            fy = 0;		//FY			=(tensile limit strength, Steel)	   기본값 235N/mm^2 = 2.35T/cm^2
            fc = 0;		//FC		  =(compression limit strength, Concrete) 기본값 21N/mm^2 = 0.21T/cm^2

            m_flag = MemberStatus.Original;
            damp = 0;
        }


        // for getting material number from
        // the database for USER_MAT data
        public Material(int iMAT, MaterialType type, string mName, bool bMass, double elast,
                        double poisn, double thermal, double den, double fu, double fy, double fc)

        {
            this.iMAT = iMAT;
            this.type = type;
            this.mName = mName;

            this.elast = elast;	//ELAST(Modulus of elasticity) = Elasticity, Steel(Conc)//기본값 0
            this.poisn = poisn;	//POISN(Poison's ratio) = Poisson's ratio, Steel(0.28) 기본값 0
            this.thermal = thermal;	//THERMAL(Coeff. of linear thermal expansion) = Thermal Conductivity, Steel(0.000012(10e-6)) 기본값 0
            this.den = den;	//DEN(Specific Mass) = Weight Density, Steel(Conc) 기본값 0

            spHeat = 0;		//기본값 0
            heatCo = 0;		        //기본값 0
            this.bMass = bMass; //Mass를 모델에 고려하여 입력 YES or NO//기본값 NO				

            DB = "";   //<DB = KS01~KS17 KSCE-ASD05 MKS01ST-MKS13ST MKS01CN-MKS21CN 
            // KS98G301-KST(CLASS 1~3) DGS.W-06  DGS.M-06  DGS.C-06  DIN1045  DIN1045-1.38>
            name = "";		//<NAME = user defined field>
            this.fu = fu;		//FU		 =(tensile strength, Steel, Conc) 기본값 325N/mm^2 = 3.25T/cm^2
            this.fy = fy;		//FY			=(tensile limit strength, Steel)	   기본값 235N/mm^2 = 2.35T/cm^2
            this.fc = fc;		//FC		  =(compression limit strength, Concrete) 기본값 21N/mm^2 = 0.21T/cm^2

            Plast = "";		//""
            tUnit = 'C'; //기본값 'C'
            // This is not taken from any argument: user-defined data always selects option 2.
            dataOption = 2;

            mass = 0; //MASS(Mass Density) = Weight Density/9.80665 기준 0

            m_flag = MemberStatus.Original;
            damp = 0;
        }
        
        //Copy constructor
        public Material(Material mat)
        {

            iMAT = mat.iMAT;
            type = mat.type;
            mName = mat.mName;

            spHeat = mat.spHeat;
            heatCo = mat.heatCo;

            bMass = mat.bMass;

            DB = mat.DB;
            name = mat.name;

            elast = mat.elast;	//ELAST(Modulus of elasticity) = Elasticity, Steel(Conc)//기본값 0
            poisn = mat.poisn;	//POISN(Poison's ratio) = Poisson's ratio, Steel(0.28) 기본값 0
            thermal = mat.thermal;	//THERMAL(Coeff. of linear thermal expansion) = Thermal Conductivity, Steel(0.000012(10e-6)) 기본값 0
            den = mat.den;	//DEN(Specific Mass) = Weight Density, Steel(Conc) 기본값 0
            mass = mat.mass; //MASS(Mass Density) = Weight Density/9.80665 기준 0

            fu = mat.fu;		//FU		 =(tensile strength, Steel, Conc) 기본값 325N/mm^2 = 3.25T/cm^2
            fy = mat.fy;		//FY			=(tensile limit strength, Steel)	   기본값 235N/mm^2 = 2.35T/cm^2
            fc = mat.fc;		//FC		  =(compression limit strength, Concrete) 기본값 21N/mm^2 = 0.21T/cm^2

            Ex = mat.Ex; Ey = mat.Ey; Ez = mat.Ez;
            Tx = mat.Tx; Ty = mat.Ty; Tz = mat.Tz;
            Sxy = mat.Sxy; Sxz = mat.Sxz; Syz = mat.Syz;
            Pxy = mat.Pxy; Pxz = mat.Pxz; Pyz = mat.Pyz;

            Plast = mat.Plast;
            tUnit = mat.tUnit;
            dataOption = mat.dataOption;

            // The flag is reset rather than copied, so a copy always starts as Original whatever
            // the state of its source.
            m_flag = MemberStatus.Original;
            damp = mat.damp;
        }


        /// <summary>
        /// Two modes, chosen by the argument's DB alone. An empty DB compares the numeric data; a
        /// non-empty DB compares DB and mName.
        /// </summary>
        public int CompareTo(object obj)   // non-generic
        {
            Material A = (Material)obj;

            if (A.DB == "")
            {
                // The order of comparison is elasticity, Poisson's ratio, thermal coefficient,
                // density, fu, fy, fc, then the orthotropic values. mName, iMAT, type, bMass,
                // spHeat, heatCo, mass and damp are never compared, so two user materials with
                // different names but equal numbers compare as 0.
                if (this.elast - A.elast > PRECISION) return 1;
                else if (this.elast - A.elast < -PRECISION) return -1;
                else if (this.poisn - A.poisn > PRECISION) return 1;
                else if (this.poisn - A.poisn < -PRECISION) return -1;
                else if (this.thermal - A.thermal > PRECISION) return 1;
                else if (this.thermal - A.thermal < -PRECISION) return -1;  
                else if (this.den - A.den > PRECISION) return 1;
                else if (this.den - A.den < -PRECISION) return -1;
                else if (this.fu - A.fu > PRECISION) return 1;
                else if (this.fu - A.fu < -PRECISION) return -1;
                else if (this.fy - A.fy > PRECISION) return 1;
                else if (this.fy - A.fy < -PRECISION) return -1;
                else if (this.fc - A.fc > PRECISION) return 1;
                else if (this.fc - A.fc < -PRECISION) return -1;
                else if (this.Ex - A.Ex > PRECISION) return 1;
                else if (this.Ex - A.Ex < -PRECISION) return -1;
                else if (this.Ey - A.Ey > PRECISION) return 1;
                else if (this.Ey - A.Ey < -PRECISION) return -1;
                else if (this.Ez - A.Ez > PRECISION) return 1;
                else if (this.Ez - A.Ez < -PRECISION) return -1;
                else if (this.Tx - A.Tx > PRECISION) return 1;
                else if (this.Tx - A.Tx < -PRECISION) return -1;
                else if (this.Ty - A.Ty > PRECISION) return 1;
                else if (this.Ty - A.Ty < -PRECISION) return -1;
                else if (this.Tz - A.Tz > PRECISION) return 1;
                else if (this.Tz - A.Tz < -PRECISION) return -1;
                else if (this.Sxy - A.Sxy > PRECISION) return 1;
                else if (this.Sxy - A.Sxy < -PRECISION) return -1;
                else if (this.Sxz - A.Sxz > PRECISION) return 1;
                else if (this.Sxz - A.Sxz < -PRECISION) return -1;
                else if (this.Syz - A.Syz > PRECISION) return 1;
                else if (this.Syz - A.Syz < -PRECISION) return -1;
                else if (this.Pxy - A.Pxy > PRECISION) return 1;
                else if (this.Pxy - A.Pxy < -PRECISION) return -1;
                else if (this.Pxz - A.Pxz > PRECISION) return 1;
                else if (this.Pxz - A.Pxz < -PRECISION) return -1;
                else if (this.Pyz - A.Pyz > PRECISION) return 1;
                else if (this.Pyz - A.Pyz < -PRECISION) return -1;
                return 0;
            }
            else
            {
                // This branch returns only 0 or 1 and never -1. It tells equal from different but
                // gives no order.
                if (DB == A.DB && mName == A.mName) return 0;
                else return 1;
            }
        }

        public MemberStatus Flag
        {
            get { return m_flag; }
            set { m_flag = value; }
        }
    }
}
