-- The tables of the medicine module that Return_medicine.aspx reads and writes.
create table Medicine_Detailsform (
    Medicine_Id int primary key,
    hid int not null,
    medicineCategory varchar(50),
    medicineType varchar(50),
    medicineName varchar(100),
    price decimal(10,2),
    returned_price decimal(10,2)
);

-- One row per medicine and hospital; status '0' marks it not for sale.
create table stock (
    Medicine_Id int not null,
    hid int not null,
    quantity int,
    batchnumber varchar(50),
    expirydate date,
    status varchar(1),
    primary key (Medicine_Id, hid)
);

create table return_notforsale_medicine_details (
    Medicine_Id int,
    medicineCategory varchar(50),
    medicineType varchar(50),
    medicineName varchar(100),
    returned_quantity int,
    return_date varchar(10),
    returned_price decimal(10,2),
    hid int
);
