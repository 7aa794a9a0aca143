-- A few medicines to try the page with: sign in as hospital 1 and search Paracetamol (three batches),
-- Amoxicillin (two) or Cetirizine (one); Ibuprofen is stocked by hospital 2 only.
insert into Medicine_Detailsform (Medicine_Id, hid, medicineCategory, medicineType, medicineName, price) values
    (1, 1, 'Analgesic', 'Tablet', 'Paracetamol', 2.5),
    (2, 1, 'Analgesic', 'Syrup', 'Paracetamol', 4),
    (3, 1, 'Analgesic', 'Tablet', 'Paracetamol', 3),
    (4, 1, 'Antibiotic', 'Capsule', 'Amoxicillin', 6.5),
    (5, 1, 'Antibiotic', 'Syrup', 'Amoxicillin', 8),
    (6, 1, 'Antihistamine', 'Tablet', 'Cetirizine', 1.5),
    (7, 2, 'Analgesic', 'Tablet', 'Ibuprofen', 2);
insert into stock (Medicine_Id, hid, quantity, batchnumber, expirydate, status) values
    (1, 1, 100, 'PC-101', '2027-03-31', '1'),
    (2, 1, 40, 'PC-102', '2027-06-30', '1'),
    (3, 1, 60, 'PC-103', '2027-09-30', '1'),
    (4, 1, 30, 'AM-201', '2027-04-30', '1'),
    (5, 1, 20, 'AM-202', '2027-08-31', '1'),
    (6, 1, 50, 'CT-301', '2027-12-31', '1'),
    (7, 2, 70, 'IB-401', '2027-05-31', '1');
